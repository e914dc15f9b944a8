/*
 * Runs the store screen, where the player refills potions, repairs gadgets, and buys, sells and
 * equips items on a Player built from the current save. Start builds a column of category rows and
 * selects the first one. Choosing a category rebuilds a pooled column of item rows through
 * SetList, and choosing an item row fills the detail panel. Buy, sell and repair each open a
 * confirmation popup whose accept handler acts on whichever item row is selected at that moment.
 * Each accepted change goes through SavePlayerPlunders, and the static CheckWarnings checks a save
 * against the same per-kind limit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using QuareVia;
using DraleLin;

namespace Dungeon
{
    /// <summary>
    /// Scene behaviour that owns the player copy, the category rows and the item row pool for the
    /// store, and keeps them in sync with the saved game.
    /// </summary>
    public class StoreScene : MonoBehaviour
    {
        #region ComponentRefs
        [UnityEngine.SerializeField, Header("UI")]
        private SceneModel m_sceneModel;
        [UnityEngine.SerializeField]
        private SceneHeadingModel m_headingModel;
        [UnityEngine.SerializeField]
        private InputButton m_equipButton;
        [UnityEngine.SerializeField]
        private Sprite m_refillIcon;
        [UnityEngine.SerializeField]
        private Sprite m_repairIcon;

        [UnityEngine.SerializeField, Header("Player")]
        private Text m_potionDisplay;
        [UnityEngine.SerializeField]
        private Text m_goldDisplay;

        [UnityEngine.SerializeField, Header("Items")]
        private RectTransform m_listContainer;
        [UnityEngine.SerializeField]
        private RectTransform m_itemContainer;
        [UnityEngine.SerializeField]
        private Scrollbar m_itemScrollbar;
        [UnityEngine.SerializeField]
        private SlotListModel m_listPrefab;
        [UnityEngine.SerializeField]
        private SlotItemModel m_itemPrefab;
        [UnityEngine.SerializeField]
        private SlotDetailModel m_detailModel;

        /// <summary>
        /// Configured category sources, each expected to be a SlotListInterface; other entries are
        /// logged and given no row.
        /// </summary>
        [UnityEngine.SerializeField, Header("Lists")]
        private List<ScriptableObject> m_lists;

        [UnityEngine.SerializeField, Header("Popups")]
        private PopupOneModel m_confirmPopup;

        [UnityEngine.SerializeField, Header("Tutorials")]
        private string m_storeEquipTutorial;
        [UnityEngine.SerializeField]
        private string m_storeReadyTutorial;

        [UnityEngine.SerializeField, Header("Audio")]
        private FunSound.SoundClip m_themeSound;
        #endregion

        #region Fields
        /// <summary>
        /// Per-kind item cap, used three ways: buying is refused at 6 owned, and exiting the store
        /// or CheckWarnings flag a kind only once it holds 7 or more.
        /// </summary>
        private const int m_slotKindLimit = 6;

        private Player m_player;
        /// <summary>
        /// Category row currently outlined; SavePlayerPlunders and ButtonEquip rebuild the item
        /// column from it.
        /// </summary>
        private SlotListModel m_listSelected;
        /// <summary>
        /// Vertical step between category rows, taken from the prefab height minus 8 in Start.
        /// </summary>
        private float m_nextListY;
        /// <summary>
        /// Item row currently outlined; the sell, buy and repair accept handlers act on this row's
        /// item.
        /// </summary>
        private SlotItemModel m_slotSelected;
        private float m_nextItemY;
        /// <summary>
        /// The refill and repair lists are matched by reference in SetList, so these exact
        /// instances must be the ones given to the category rows.
        /// </summary>
        private RefillList m_refillList;
        private RepairList m_repairList;
        /// <summary>
        /// Item the equip button acts on; only OnEquipSelect sets it to a value, and only for an
        /// owned, non-scroll row.
        /// </summary>
        private SlotInterface m_equipObj;
        /// <summary>
        /// Category rows in display order; index 0 is the refill list.
        /// </summary>
        private List<SlotListModel> m_listItems = new List<SlotListModel>();
        /// <summary>
        /// Pool of item rows, reused across categories; rows past the current count are hidden
        /// rather than destroyed.
        /// </summary>
        private List<SlotItemModel> m_slotItems = new List<SlotItemModel>();
        #endregion

        #region Unity
        private void Awake()
        {
            // Registers the shutdown handler before Start runs, so the store's cleanup runs when
            // the scene is closed.
            m_sceneModel.Initialize(ShutdownHandler);
        }

        private void Start()
        {
            // Without a save the scene pops itself and returns early, so none of the fields below
            // are set.
            var save = Master.instance.GetPlayerSave();
            if (save == null)
            {
                InterfaceStack.PopScene();
                return;
            }
            // CanExitStore is handed over as the exit check, so leaving the store can be blocked
            // by the item limit.
            m_headingModel.Initialize("Refill, Repair and Buy Items", CanExitStore);
            m_player = Player.Create(new RoleLocation(-100, -100, 0), save);
            bool complete;
            // While the academy save is not complete, potion uses are topped up to the academy
            // amount: with academyPotions 5 and 2 uses, Add(3) brings the count to 5; a count
            // already at or above 5 is left alone.
            if (!Master.instance.IsAcademySaveComplete(out complete))
            {
                var potionPlunder = m_player.inventory.potion;
                var academyUsesMax = Master.instance.academyPotions;
                if (potionPlunder.uses < academyUsesMax)
                {
                    potionPlunder.Add(academyUsesMax - potionPlunder.uses);
                }
            }
            // Row steps are the prefab heights minus 8, so rows overlap by 8 units; a 88-high
            // prefab gives a step of 80.
            var rect = m_listPrefab.GetComponent<RectTransform>();
            m_nextListY = rect.rect.height - 8f;
            rect = m_itemPrefab.GetComponent<RectTransform>();
            m_nextItemY = rect.rect.height - 8f;

            // Both lists must exist before SetCategories, because the first category selected is
            // the refill list and SetList compares against these fields.
            m_refillList = new RefillList(m_refillIcon, m_player);
            m_repairList = new RepairList(m_repairIcon, m_player);
            SetDisplayPlayer();
            SetCategories(m_refillList, m_repairList);

            Master.instance.PlayTheme(m_themeSound);
        }

        private void Update()
        {
        }
        #endregion

        #region State
        /// <summary>
        /// Builds totals straight from the save, with no scene or Player, and returns true when any
        /// warning flag is set. Each out flag starts false and stays false when there is no save.
        /// </summary>
        public static bool CheckWarnings(out bool warnTooMany, int potionLimit,
            out bool zeroPotions, out bool warnPotions, int repairLimit,
            out bool warnRepair)
        {
            var save = Master.instance.GetPlayerSave();
            bool warning = false;
            warnTooMany = zeroPotions = warnPotions = warnRepair = false;
            if (save == null) return warning;

            // Fresh empty potion and treasure items act as accumulators: every potion and treasure
            // in the save is added into them, so their uses and gold are totals.
            var potionPlunder = Plunder.GetByData(Master.instance.emptyPotion) as Potion;
            var treasurePlunder = Plunder.GetByData(Master.instance.emptyTreasure) as Treasure;
            var slotKindMap = new Dictionary<SlotData.Kind, int>();
            foreach (var plunderSave in save.plunders)
            {
                var plunder = Plunder.GetBySave(plunderSave);
                if (plunder is Potion)
                {
                    potionPlunder.Add(plunder as Potion);
                }
                else if (plunder is Treasure)
                {
                    treasurePlunder.Add(plunder as Treasure);
                }
                else if (plunder is Gadget)
                {
                    var gadget = plunder as Gadget;
                    // Any degradable gadget below repairLimit sets the repair warning; for
                    // example, with a limit of 50 a gadget at condition 30 sets it.
                    if (gadget.canDegrade && gadget.condition < repairLimit)
                    {
                        warning = warnRepair = true;
                    }
                }

                if (plunder != null)
                {
                    // Counts items per slot kind, potions and treasure included. The first item of
                    // a kind stores 1, and the warning fires when a kind reaches 7, just past the
                    // limit of 6.
                    var kind = plunder.slotInterface.slot;
                    if (slotKindMap.ContainsKey(kind))
                    {
                        var count = slotKindMap[kind] + 1;
                        slotKindMap[kind] = count;
                        if (count > StoreScene.m_slotKindLimit)
                        {
                            warning = warnTooMany = true;
                        }
                    }
                    else
                    {
                        slotKindMap.Add(kind, 1);
                    }
                }
            }

            bool complete;
            // Applies the same academy potion top-up as Start, so the potion total matches what
            // the store will show.
            if (!Master.instance.IsAcademySaveComplete(out complete))
            {
                var academyUsesMax = Master.instance.academyPotions;
                if (potionPlunder.uses < academyUsesMax)
                {
                    potionPlunder.Add(academyUsesMax - potionPlunder.uses);
                }
            }
            // A total below potionLimit sets the potion warning; the zero-potion case, with at
            // least one gold from treasure, is tested only when the total is not below
            // potionLimit.
            if (potionPlunder.uses < potionLimit)
            {
                warning = warnPotions = true;
            }
            else if (potionPlunder.uses < 1 && treasurePlunder.convertedGold > 0)
            {
                warning = zeroPotions = true;
            }
            return warning;
        }

        /// <summary>
        /// Equips the owned item chosen through OnEquipSelect; a false result from SelectPlunder
        /// leaves the save and rows untouched.
        /// </summary>
        public void ButtonEquip()
        {
            if (m_equipObj == null)
            {
                Debug.LogError("Store equip object missing");
                return;
            }

            if (m_player.inventory.SelectPlunder(m_equipObj.slot, m_equipObj as Plunder))
            {
                Debug.Log("Store equip: " + m_equipObj.slotDisplayName);
                SavePlayerPlunders();
                if (m_listSelected != null)
                {
                    // After the save, the selected category's rows are built again and the
                    // scrollbar is set back to 1.
                    SetList(m_listSelected.slotObj);
                    m_itemScrollbar.value = 1f;
                }
                else
                {
                    Debug.LogError("Store equip refresh failed");
                }
            }
        }

        /// <summary>
        /// Exit check for the heading: returns false and shows a blocking popup as soon as any
        /// configured slot kind holds more than 6 owned items; the refill and repair lists are not
        /// checked.
        /// </summary>
        private bool CanExitStore()
        {
            foreach (var obj in m_lists)
            {
                if (obj is SlotListInterface)
                {
                    var list = obj as SlotListInterface;
                    var choices = m_player.inventory.GetSlotChoices(list.slot);
                    if (choices.Count > m_slotKindLimit)
                    {
                        // Both popup buttons run the empty ToManyItemsCancelled, so the popup only
                        // informs and the player stays in the store.
                        m_confirmPopup.Initialize("Too Many Items!", "You have more than " + m_slotKindLimit +
                            " of at least one item type. You must sell extras before exiting the store.",
                            ToManyItemsCancelled, Color.green, "Continue", PopupModel.Close.YES,
                            ToManyItemsCancelled, PopupModel.Close.YES);

                        InterfaceStack.PushPopup(m_confirmPopup);
                        return false;
                    }
                }
            }
            return true;
        }

        private void ToManyItemsCancelled()
        {
        }

        private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
            // Destroys the objects tracked by Thing and stops the store theme when the scene shuts
            // down.
            Thing.DestroyThings();
            Master.instance.StopTheme();
        }

        private void SetDisplayPlayer()
        {
            m_potionDisplay.text = m_player.inventory.potion.uses.ToString();
            // Gold is shown with thousands separators and no decimals, so 12345 reads as 12,345.
            m_goldDisplay.text = string.Format("{0:n0}", m_player.inventory.treasure.convertedGold);
        }

        /// <summary>
        /// Places the refill row at 0 and the repair row at one step down, then one row per valid
        /// configured list. With a step of 80 and three rows, the rows sit at 0, -80 and -160 and
        /// the container is 3 * 80 + 8 = 248 high.
        /// </summary>
        private void SetCategories(RefillList refillList, RepairList repairList)
        {
            var index = 0;
            var list = Instantiate(m_listPrefab);
            list.Initialize(m_listContainer, index++ * -m_nextListY);
            m_listItems.Add(list);
            list.Refresh(refillList, OnListSelect);

            list = Instantiate(m_listPrefab);
            list.Initialize(m_listContainer, index++ * -m_nextListY);
            m_listItems.Add(list);
            list.Refresh(repairList, OnListSelect);

            foreach (var obj in m_lists)
            {
                if (obj is SlotListInterface)
                {
                    var typeList = obj as SlotListInterface;
                    list = Instantiate(m_listPrefab);
                    // Here index grows only inside the valid branch, so a rejected entry leaves no
                    // gap in the column.
                    list.Initialize(m_listContainer, index * -m_nextListY);
                    m_listItems.Add(list);
                    list.Refresh(typeList, OnListSelect);
                    ++index;
                }
                else
                {
                    Debug.LogError("Store list invalid: " + obj.name);
                }
            }
            m_listContainer.sizeDelta = new Vector2(0, index * m_nextListY + 8f);

            if (m_listItems.Count > 0)
            {
                // Selects the first row, the refill list, with RESET so its item rows are built
                // even on the first call.
                DoListSelect(m_listItems[0].slotObj, BoolReset.RESET);
            }
            else
            {
                SetList(null);
            }
            m_itemScrollbar.value = 1f;
        }

        /// <summary>
        /// Click handler for category rows; with SKIP, clicking the outlined row again rebuilds
        /// nothing.
        /// </summary>
        private void OnListSelect(SlotListInterface slotObj)
        {
            DoListSelect(slotObj, BoolReset.SKIP);
        }

        /// <summary>
        /// Outlines the row matching slotObj and clears the rest. Items are rebuilt when the row
        /// was not already outlined or when reset is RESET, but the scrollbar returns to 1 only in
        /// the first case, so a refresh keeps the scroll position.
        /// </summary>
        private void DoListSelect(SlotListInterface slotObj, BoolReset reset)
        {
            var selectedNew = true;
            m_listSelected = null;
            foreach (var listItem in m_listItems)
            {
                if (listItem.slotObj == slotObj)
                {
                    m_listSelected = listItem;
                    if (!listItem.outlined)
                    {
                        listItem.SetOutline(true);
                    }
                    else
                    {
                        selectedNew = false;
                    }
                }
                else
                {
                    listItem.SetOutline(false);
                }
            }

            if (selectedNew || reset == BoolReset.RESET)
            {
                SetList(slotObj);
            }
            if (selectedNew)
            {
                m_itemScrollbar.value = 1f;
            }
        }

        /// <summary>
        /// Fills item rows from index 0 for the given category, then hides the leftover pooled rows
        /// and selects the first row built. Refill and repair rows use OnSlotSelect, which keeps
        /// the equip button off. Owned and shop rows use OnEquipSelect, which can turn it on.
        /// </summary>
        private void SetList(SlotListInterface list)
        {
            SlotInterface firstSlotObj = null;
            var firstIndex = -1;
            var index = 0;
            var isEquip = false;

            if (list == m_refillList)
            {
                var refills = m_refillList.refills;
                for (var i = 0; i < refills.Count; ++i)
                {
                    var refill = refills[i];
                    var item = GetSlotItem(index);
                    // Only potion refills get a buy row; another kind logs an error, but its row
                    // is still fetched and counted.
                    if (refill.plunder is Potion)
                    {
                        item.RefreshBuy(m_player.inventory.treasure, refill.plunder.slotInterface, OnSlotSelect, OnSlotBuy);
                    }
                    else
                    {
                        Debug.LogError("Refill model not potion or secondary: " + refill.plunder.name);
                    }
                    if (firstSlotObj == null)
                    {
                        firstSlotObj = refill.plunder.slotInterface;
                        firstIndex = index;
                    }
                    ++index;
                }
            }
            else if (list == m_repairList)
            {
                var repairs = m_repairList.repairs;
                for (var i = 0; i < repairs.Count; ++i)
                {
                    var repair = repairs[i];
                    var item = GetSlotItem(index);
                    // Each repair row shows the gadget's repair cost and sends clicks to
                    // OnSlotRepair.
                    item.RefreshRepair(m_player.inventory.treasure, repair.gadget.repairCost,
                        repair.gadget.slotInterface, OnSlotSelect, OnSlotRepair);
                    if (firstSlotObj == null)
                    {
                        firstSlotObj = repair.gadget.slotInterface;
                        firstIndex = index;
                    }
                    ++index;
                }
            }
            else if (list != null)
            {
                isEquip = true;
                var kindData = SlotData.GetData(list.slot);
                var ownedList = m_player.inventory.GetSlotChoices(list.slot);
                for (var i = 0; i < ownedList.Count; ++i)
                {
                    var plunderInst = ownedList[i];
                    var item = GetSlotItem(index);
                    // Selling is allowed unless the kind has a default item and only one is owned;
                    // in that case the single row is shown inactive and labelled "Cannot sell
                    // last".
                    if (kindData == null || kindData.defaultItem == null || ownedList.Count > 1)
                    {
                        // The owned position i is passed so OnEquipSelect can tell owned rows
                        // (index 0 or more) from shop rows.
                        item.RefreshSell(plunderInst.slotInterface, i, OnEquipSelect, OnSlotSell);
                    }
                    else
                    {
                        item.RefreshLabel(BoolVisible.SHOW, BoolActive.INACTIVE, plunderInst.slotInterface, OnEquipSelect, "Cannot sell last");
                    }

                    if (firstSlotObj == null)
                    {
                        firstSlotObj = plunderInst.slotInterface;
                        firstIndex = index;
                    }
                    ++index;
                }
                
                // Shop rows follow the owned rows, ordered by cost from low to high and by name
                // when costs match; for example, costs 50, 20 and 20 order as the two 20s by name,
                // then 50.
                var slotItems = list.GetListItems(ownedList);
                slotItems.Sort((slotA, slotB) =>
                {
                    if (slotA.slotCost < slotB.slotCost)
                    {
                        return -1;
                    }
                    else if (slotA.slotCost > slotB.slotCost)
                    {
                        return 1;
                    }
                    else
                    {
                        return slotA.name.CompareTo(slotB.name);
                    }
                });
                foreach (var slotItem in slotItems)
                {
                    // Scarce items are listed only when the folio check accepts them; a skipped
                    // item takes no row index.
                    if (slotItem.slotScarce && !Master.instance.CheckFolioPlunder(slotItem))
                    {
                        continue;
                    }
                    var item = GetSlotItem(index);
                    item.RefreshBuy(m_player.inventory.treasure, slotItem, OnEquipSelect, OnSlotBuy);
                    if (firstSlotObj == null)
                    {
                        // A shop row is not owned, so it has no owned index and cannot be equipped.
                        firstSlotObj = slotItem;
                        firstIndex = -1;
                    }
                    ++index;
                }
            }

            // With a null list no branch runs, so index stays 0, every pooled row is hidden, and
            // the first item selected is null.
            SetListSize(index);
            if (isEquip)
            {
                OnEquipSelect(firstSlotObj, firstIndex);
            }
            else
            {
                OnSlotSelect(firstSlotObj, firstIndex);
            }
        }

        /// <summary>
        /// Reuses the pooled row at index or creates one; since SetList asks for indices counting
        /// up from 0, a new row's index always equals the pool size, so its position index * -step
        /// matches its pool slot.
        /// </summary>
        private SlotItemModel GetSlotItem(int index)
        {
            SlotItemModel item;
            if (index < m_slotItems.Count)
            {
                item = m_slotItems[index];
                item.gameObject.SetActive(true);
            }
            else
            {
                item = Instantiate(m_itemPrefab);
                item.Initialize(m_player, m_itemContainer, index * -m_nextItemY);
                m_slotItems.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Sizes the item container for index rows and hides pooled rows from index on; with 3 rows
        /// needed and 5 pooled, rows 3 and 4 are hidden.
        /// </summary>
        private void SetListSize(int index)
        {
            m_itemContainer.sizeDelta = new Vector2(0, index * m_nextItemY + 8f);
            for (; index < m_slotItems.Count; ++index)
            {
                m_slotItems[index].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Selection for refill and repair rows: the detail panel follows the row but equipping is
        /// switched off.
        /// </summary>
        private void OnSlotSelect(SlotInterface slotObj, int slotIndex)
        {
            DoSlotSelect(slotObj, BoolReset.SKIP);
            m_equipButton.targetInteractable = false;
            m_equipObj = null;
        }

        private void OnEquipSelect(SlotInterface slotObj, int slotIndex)
        {
            DoSlotSelect(slotObj, BoolReset.SKIP);
            // Enables equipping only for an owned row (index 0 or more) that is not a scroll; shop
            // rows arrive with -1.
            if (slotIndex >= 0 && slotObj != null && slotObj.slot != SlotData.Kind.SCROLL)
            {
                m_equipButton.targetInteractable = true;
                m_equipObj = slotObj;
            }
            else
            {
                m_equipButton.targetInteractable = false;
                m_equipObj = null;
            }
        }

        /// <summary>
        /// Same outline logic as DoListSelect, over item rows; the detail panel is re-initialized
        /// only for a newly outlined row or on RESET, and every caller here passes SKIP.
        /// </summary>
        private void DoSlotSelect(SlotInterface slotObj, BoolReset reset)
        {
            var selectedNew = true;
            m_slotSelected = null;
            foreach (var item in m_slotItems)
            {
                if (slotObj == item.slotObj)
                {
                    m_slotSelected = item;
                    if (!item.outlined)
                    {
                        item.SetOutline(true);
                    }
                    else
                    {
                        selectedNew = false;
                    }
                }
                else
                {
                    item.SetOutline(false);
                }
            }

            if (selectedNew || reset == BoolReset.RESET)
            {
                m_detailModel.Initialize(m_player.level, m_player.GetAttributes(), slotObj);
            }
        }

        private void OnSlotSell(SlotInterface slotObj)
        {
            DoSlotSelect(slotObj, BoolReset.SKIP);
            if (m_slotSelected != null)
            {
                // The offered price comes from Treasure.CashOutGold and is shown in the popup
                // text; SellAccepted does not pass this value on.
                var value = Treasure.CashOutGold(slotObj);
                m_confirmPopup.Initialize("Sell Item", "Do you wish to sell your " + slotObj.slotDisplayName + " for " + value + " gold?",
                    SellAccepted, Color.red, "Sell For Gold", PopupModel.Close.YES,
                    SellCancelled, PopupModel.Close.YES);

                InterfaceStack.PushPopup(m_confirmPopup);
            }
            else
            {
                Debug.LogError("Sell slot invalid");
            }
        }

        /// <summary>
        /// Sells whatever row is selected when the popup is accepted, then saves, which rebuilds
        /// the current category.
        /// </summary>
        private void SellAccepted()
        {
            if (m_slotSelected != null)
            {
                if (m_player.inventory.SellItem(m_slotSelected.slotObj as Plunder))
                {
                    SavePlayerPlunders();
                }
                else
                {
                    Debug.LogError("Sell accept slot not found: " + m_slotSelected.name);
                }
            }
            else
            {
                Debug.LogError("Sell accept slot invalid");
            }
        }

        private void SellCancelled()
        {
        }

        /// <summary>
        /// Checks the owned count for the item's slot kind before offering the purchase: with 6
        /// owned the "No Room" popup opens instead, and both of its buttons run the empty
        /// BuyCancelled.
        /// </summary>
        private void OnSlotBuy(SlotInterface slotObj)
        {
            DoSlotSelect(slotObj, BoolReset.SKIP);
            if (slotObj != null && m_slotSelected != null)
            {
                var ownedList = m_player.inventory.GetSlotChoices(slotObj.slot);
                if (ownedList.Count < m_slotKindLimit)
                {
                    m_confirmPopup.Initialize("Buy Item", "Do you wish to buy " + slotObj.slotDisplayName + " for " + slotObj.slotCost + " gold?",
                        BuyAccepted, Color.green, "Spend Gold", PopupModel.Close.YES,
                        BuyCancelled, PopupModel.Close.YES);
                }
                else
                {
                    m_confirmPopup.Initialize("No Room", "You have the maximum of these items. You must sell one to buy another.",
                        BuyCancelled, Color.green, "Continue", PopupModel.Close.YES,
                        BuyCancelled, PopupModel.Close.YES);
                }
                InterfaceStack.PushPopup(m_confirmPopup);
            }
            else
            {
                Debug.LogError("Buy slot invalid");
            }
        }

        /// <summary>
        /// Resolves the selected row to a Plunder: owned rows already hold one, while shop rows
        /// hold data that is turned into a new instance through Plunder.GetByData.
        /// </summary>
        private void BuyAccepted()
        {
            if (m_slotSelected == null)
            {
                Debug.LogError("Buy accept slot null");
                return;
            }
            var plunder = m_slotSelected.slotObj as Plunder;
            if (plunder == null && m_slotSelected.slotObj is ScriptableObject)
            {
                plunder = Plunder.GetByData(m_slotSelected.slotObj as ScriptableObject);
                if (plunder == null)
                {
                    Debug.LogError("Buy plunder instance failed: " + m_slotSelected.name);
                    return;
                }
            }
            else if (plunder == null)
            {
                Debug.LogError("Buy accept slot invalid");
                return;
            }

            // A false result from BuyItem leaves gold, folio and save unchanged.
            if (m_player.inventory.BuyItem(plunder))
            {
                // The type checks use the bought plunder, read before SavePlayerPlunders rebuilds
                // the rows.
                var isPotion = plunder is Potion;
                var isScroll = plunder is Scroll;
                m_itemScrollbar.value = 1f;
                // Records the purchase in the folio before saving, which can change later
                // CheckFolioPlunder results for scarce shop items.
                Master.instance.AddFolioPlunder(plunder);
                SavePlayerPlunders();
                if (!InterfaceStack.tutorialDisabled)
                {
                    // When tutorials are on, buying gear that is neither a potion nor a scroll
                    // starts the equip tutorial, and buying a scroll starts the ready tutorial,
                    // each only until it has been completed.
                    if (!isPotion && !isScroll && !TutorialSave.CheckCompleted(m_storeEquipTutorial))
                    {
                        TutorialDataModel.StartTutorial(m_storeEquipTutorial, null);
                    }
                    else if (isScroll && !TutorialSave.CheckCompleted(m_storeReadyTutorial))
                    {
                        TutorialDataModel.StartTutorial(m_storeReadyTutorial, null);
                    }
                }
            }
        }

        private void BuyCancelled()
        {
        }

        /// <summary>
        /// Opens the repair popup only when the selected row holds a Gadget; the cost shown is the
        /// gadget's repairCost.
        /// </summary>
        private void OnSlotRepair(SlotInterface slotObj)
        {
            DoSlotSelect(slotObj, BoolReset.SKIP);
            if (m_slotSelected != null && m_slotSelected.slotObj is Gadget)
            {
                var gadget = m_slotSelected.slotObj as Gadget;
                m_confirmPopup.Initialize("Repair Item", "Do you wish to repair " + slotObj.slotDisplayName + " for " + gadget.repairCost + " gold?",
                    RepairAccepted, Color.green, "Spend Gold", PopupModel.Close.YES,
                    RepairCancelled, PopupModel.Close.YES);

                InterfaceStack.PushPopup(m_confirmPopup);
            }
            else
            {
                Debug.LogError("Repair slot invalid");
            }
        }

        private void RepairAccepted()
        {
            if (m_slotSelected != null && m_slotSelected.slotObj is Gadget)
            {
                var gadget = m_slotSelected.slotObj as Gadget;
                // Pay must succeed before the repair; when RepairCondition then returns false the
                // error is logged, but the gold is already paid and the save still runs.
                if (m_player.inventory.treasure.Pay(gadget.repairCost))
                {
                    if (!gadget.RepairCondition())
                    {
                        Debug.LogError("Repair failed: " + gadget.name);
                    }
                    SavePlayerPlunders();
                }
                else
                {
                    Debug.LogError("Repair accept too expensive: " + m_slotSelected.name);
                }
            }
            else
            {
                Debug.LogError("Repair accept slot invalid");
            }
        }

        private void RepairCancelled()
        {
        }

        /// <summary>
        /// Common commit step: writes the player into the save and to disk, updates the potion and
        /// gold text, refreshes the refill and repair lists from the player, then rebuilds the
        /// selected category with RESET. It depends on m_listSelected being set, which the category
        /// selection in Start ensures.
        /// </summary>
        private void SavePlayerPlunders()
        {
            var save = m_player.GetSave();
            Master.instance.SetPlayerSave(save);
            Master.instance.WriteGameSave();
            SetDisplayPlayer();
            m_refillList.Refresh(m_player);
            m_repairList.Refresh(m_player);
            DoListSelect(m_listSelected.slotObj, BoolReset.RESET);
        }
        #endregion
    }
}
