/*
 * Builds a two-pane browser: one row per configured list, and the sorted entries of the selected
 * list, with a detail panel for the selected entry. Start measures row spacing from the prefabs,
 * then SetCategories creates the list rows and selects the first one. That selection fills the
 * item pane through SetList, which in turn selects its first entry through OnSlotSelect. Item rows
 * are pooled in m_slotItems and reused when the list changes; surplus rows are deactivated, not
 * destroyed. The theme starts in Start and stops in the shutdown handler.
 */
using QuareVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon {

public class PlunderScene : MonoBehaviour {

  [SerializeField]
  [Header("UI")]
  private SceneModel m_sceneModel;

  [SerializeField]
  private SceneHeadingModel m_headingModel;

  [Header("Items")]
  [SerializeField]
  private RectTransform m_listContainer;

  [SerializeField]
  private RectTransform m_itemContainer;

  [SerializeField]
  private Scrollbar m_itemScrollbar;

  [SerializeField]
  private SlotListModel m_listPrefab;

  [SerializeField]
  private SlotItemModel m_itemPrefab;

  [SerializeField]
  private SlotDetailModel m_detailModel;

  [SerializeField]
  [Header("Lists")]
  private List<ScriptableObject> m_lists;

  [SerializeField]
  [Header("Audio")]
  private FunSound.SoundClip m_themeSound;

  private List<SlotListModel> m_listItems = new List<SlotListModel>();

  private List<SlotItemModel> m_slotItems = new List<SlotItemModel>();

  /// <summary>
  /// Row pitch, derived in Start as prefab height minus 8. Row n is placed at n * -pitch, so with a
  /// 48-unit prefab the rows sit at 0, -40, -80.
  /// </summary>
  private float m_nextListY;

  private float m_nextItemY;

  private void Awake() {
    m_sceneModel.Initialize(ShutdownHandler);
  }

  private void Start() {
    m_headingModel.Initialize("Identifed Plunder Folio");

    RectTransform listTransform = m_listPrefab.GetComponent<RectTransform>();
    m_nextListY = listTransform.rect.height - 8.0f;

    RectTransform itemTransform = m_itemPrefab.GetComponent<RectTransform>();
    m_nextItemY = itemTransform.rect.height - 8.0f;

    SetCategories();
    Master.instance.PlayTheme(m_themeSound);
  }

  private void Update() {
    if (InterfaceStack.inTransition) {
      return;
    }
  }

  // SceneModel.ShutdownHandler
  private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene) {
      Master.instance.StopTheme();
  }
  
  private void SetCategories() {
    int index = 0;
    foreach (ScriptableObject listObj in m_lists) {
      // Entries that don't implement SlotListInterface are logged and skipped without advancing
      // index, so valid rows stay contiguous.
      if (listObj is SlotListInterface) {
        SlotListModel model = Instantiate(m_listPrefab);
        model.Initialize(m_listContainer, index * -m_nextListY);
        m_listItems.Add(model);      
        model.Refresh(listObj as SlotListInterface, OnListSelect);
        ++index;
      } else {
        Debug.LogError("Plunder list invalid: " + listObj.name);
      }
    }
    // Container height covers every placed row plus 8, e.g. three rows at pitch 40 give 128.
    m_listContainer.sizeDelta = new Vector2(0.0f, index * m_nextListY + 8.0f);

    if (m_listItems.Count > 0) {
      // RESET forces SetList even if that row already shows an outline, so the item pane is always
      // filled on entry.
      DoListSelect(m_listItems[0].slotObj, BoolReset.RESET);
    } else {
      // With no valid lists, SetList(null) deactivates every item row and passes a null entry on,
      // which leaves the detail panel untouched.
      SetList(null);
    }
  }

  // SlotListModel.SelectHandler
  private void OnListSelect(SlotListInterface slotObj) {
    DoListSelect(slotObj, BoolReset.SKIP);
  } 

  /// <summary>
  /// Outlines only the row matching slotObj. If that row was already outlined, reactivate turns
  /// false, so clicking the current list again does not rebuild the item pane unless RESET is
  /// given.
  /// </summary>
  private void DoListSelect(SlotListInterface slotObj, BoolReset reset) {
    bool reactivate = true;
    foreach (SlotListModel item in m_listItems) {
      if (item.slotObj == slotObj) {
        if (!item.outlined) {
          item.SetOutline(true);
        } else {
          reactivate = false;
        }
      } else {
        item.SetOutline(false);
      }
    }
    if (reactivate || reset == BoolReset.RESET) {
      SetList(slotObj);
    }
  }

  private void SetList(SlotListInterface list) {
    SlotInterface first = null;
    int firstIndex = -1;
    int listCount = 0;

    if (list != null) {
      List<SlotInterface> listItems = list.GetListItems(null);
      // Orders by slotCost ascending, then by name: costs 5 "B", 5 "A", 3 "C" sort as C, A, B.
      listItems.Sort(delegate(SlotInterface slotA, SlotInterface slotB) {
        if (slotA.slotCost < slotB.slotCost) {
          return -1;
        }
        if (slotA.slotCost > slotB.slotCost) {
          return 1;
        }
        return slotA.name.CompareTo(slotB.name);
      });
      foreach (SlotInterface slotObj in listItems) {
        SlotItemModel model = GetSlotItem(listCount);
        // Owned entries read "Owned", unowned non-scarce ones "Common", and unowned scarce ones
        // "Rare" with HIDE passed instead of SHOW.
        if (Master.instance.CheckFolioPlunder(slotObj)) {
          model.RefreshLabel(BoolVisible.SHOW, BoolActive.ACTIVE, slotObj, OnSlotSelect, "Owned");
        } else if (!slotObj.slotScarce) {
          model.RefreshLabel(BoolVisible.SHOW, BoolActive.ACTIVE, slotObj, OnSlotSelect, "Common");
        } else {
          model.RefreshLabel(BoolVisible.HIDE, BoolActive.ACTIVE, slotObj, OnSlotSelect, "Rare");
        }
        if (first == null) {
          first = slotObj;
          firstIndex = listCount;
        }
        ++listCount;
      }
    }
    // Runs after filling so that any pooled rows beyond listCount are deactivated.
    SetListSize(listCount);
    // Selects the first sorted entry, or nothing (null, -1) when the list is empty.
    OnSlotSelect(first, firstIndex);
    m_itemScrollbar.value = 1.0f;
  }

  /// <summary>
  /// Reuses the pooled row at index, or creates a new one at index * -pitch. SetList asks for
  /// indexes 0, 1, 2 in order, so a new row is always appended at the matching position.
  /// </summary>
  private SlotItemModel GetSlotItem(int index) {
    SlotItemModel model;
    if (index < m_slotItems.Count) {
      model = m_slotItems[index];
      model.gameObject.SetActive(true);
    } else {
      model = Instantiate(m_itemPrefab);
      model.Initialize(null, m_itemContainer, index * -m_nextItemY);
      m_slotItems.Add(model);
    }
    return model;
  }

  private void SetListSize(int index) {
    m_itemContainer.sizeDelta = new Vector2(0.0f, index * m_nextItemY + 8.0f);
    for (; index < m_slotItems.Count; ++index) {
      m_slotItems[index].gameObject.SetActive(false);
    }
  }

  // SlotItemModel.SelectHandler
  private void OnSlotSelect(SlotInterface slotObj, int slotIndex) {
    DoSlotSelect(slotObj, BoolReset.SKIP);
 } 

 /// <summary>
 /// Same outline logic as DoListSelect, applied to every pooled item row, inactive ones included.
 /// </summary>
 private void DoSlotSelect(SlotInterface slotObj, BoolReset reset) {
    bool reactivate = true;
    foreach (SlotItemModel item in m_slotItems) {
      if (slotObj == item.slotObj) {
        if (!item.outlined) {
          item.SetOutline(true);
        } else {
          reactivate = false;
        }
      } else {
        item.SetOutline(false);
      }
    }
    // A null entry changes only the outlines and leaves the detail panel as it was.
    if (slotObj != null && (reactivate || reset == BoolReset.RESET)) {
      // Scarce entries not in the folio get a placeholder detail instead of their real data.
      if (!slotObj.slotScarce || Master.instance.CheckFolioPlunder(slotObj)) {
        m_detailModel.Initialize(0, null, slotObj);
      } else {
        SlotDetail detail = new SlotDetail("UNKNOWN NAME");
        detail.SetParagraph("No information", Color.white);
        m_detailModel.Initialize(detail.text);
      }
    }
  }
}
} // namespace Dungeon
