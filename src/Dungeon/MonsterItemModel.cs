/*
 * A list row for a monster. Initialize parents the row into a list at a vertical offset.
 * RefreshLabel binds a monster, a selection handler and texts, and a click passes the bound
 * monster to that handler.
 */
#region Imports

using UnityEngine;
using UnityEngine.UI;

using QuareVia;

#endregion
namespace Dungeon
{
public class MonsterItemModel : MonoBehaviour
{
    // DELEGATES
    public delegate void SelectHandler(MonsterInterface monster);

    // MEMBER DATA

    [SerializeField]
    [Header("UI")]
    private RectTransform m_rectTransform = null;
    [Header("Actions")]
    [SerializeField]
    private InputButton m_itemButton = null;
    [Header("Display")]
    [SerializeField]
    private Text m_displayName = null;
    [SerializeField]
    private Text m_itemLabel = null;
    [SerializeField]
    private Text m_experience = null;
    [SerializeField]
    private Outline m_outline = null;

    private MonsterInterface m_monster;
    private SelectHandler m_onSelect;

    // PROPERTIES

    public MonsterInterface monster { get { return m_monster; } }
    public bool outlined { get { return m_outline.enabled; } }

    // MEMBER METHODS

    public void Initialize(RectTransform list, float offset)
    {
        // Passing false keeps the row's local layout values instead of its world position.
        m_rectTransform.SetParent(list, false);
        m_rectTransform.localPosition = new Vector2(0.0f, offset);
        var size = m_rectTransform.sizeDelta;
        // A zero width delta makes the row exactly as wide as its anchor span.
        size.x = 0.0f;
        m_rectTransform.sizeDelta = size;
        m_rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // No handler is bound until RefreshLabel runs, so earlier clicks only log an error.
        m_onSelect = null;
    }

    public void RefreshLabel(BoolVisible blackout, MonsterInterface monster, SelectHandler onSelect, string label, int experience)
    {
        Refresh(blackout, monster, onSelect, label, experience);
    }

    public void SetOutline(bool outlined)
    {
        m_outline.enabled = outlined;
    }

    public void OnItemButton()
    {
        if (m_onSelect != null)
            m_onSelect(m_monster);
        else
            Debug.LogError("Monster selection delegate missing: " + (m_monster != null ? m_monster.name : "<null>"));
    }

    // IMPLEMENTATION

    private void Refresh(BoolVisible blackout, MonsterInterface monster, SelectHandler onSelect, string label, int experience)
    {
        m_monster = monster;
        m_onSelect = onSelect;
        if (m_monster != null)
        {
            m_itemButton.targetInteractable = true;
            m_outline.enabled = false;
            m_itemLabel.text = label;

            // SHOW reveals the name and experience. Otherwise the name shows a placeholder and
            // experience is hidden, but the row stays clickable and keeps its label.
            if (blackout == BoolVisible.SHOW)
            {
                m_displayName.text = m_monster.data.display;
                // For example, experience 40 shows "xp40".
                m_experience.text = "xp" + experience;
                m_experience.color = Color.white;
                m_experience.enabled = true;
            }
            else
            {
                m_displayName.text = "UNKNOWN NAME";
                m_experience.enabled = false;
            }
        }
        else
        {
            // With no monster the row cannot be clicked and all its texts are cleared.
            m_itemButton.targetInteractable = false;
            m_outline.enabled = false;
            m_displayName.text = "UNKNOWN NAME";
            m_itemLabel.text = string.Empty;
            m_experience.enabled = false;
        }
    }
}
}
