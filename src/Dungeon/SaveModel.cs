/*
 * One save-slot row. Initialize shows the save's player name and vocation or an empty slot, and
 * sets the play and action buttons to match. Both button callbacks pass the button kind, the slot
 * index and the save (null for an empty slot) to one handler.
 */
#region Imports

using UnityEngine;
using UnityEngine.UI;

using QuareVia;

#endregion
namespace Dungeon
{
public class SaveModel : MonoBehaviour
{
    // ENUMS

    public enum Button
    { 
        /// <summary>
        /// The row's play button.
        /// </summary>
        PLAY,
        /// <summary>
        /// The row's second button, labeled Delete or Create depending on the slot.
        /// </summary>
        ACTION,
    }

    // DELEGATES

    public delegate void ButtonHandler(Button button, int saveSlot, GameSave gameSave);

    // MEMBER DATA

    [Header("UI")]
    [SerializeField]
    private Image m_symbolImage = null;
    [SerializeField]
    private Text m_nameText = null;
    [SerializeField]
    private Text m_vocationText = null;

    [Header("Actions")]
    [SerializeField]
    private InputButton m_playButton = null;
    [SerializeField]
    private InputButton m_actionButton = null;
    [SerializeField]
    private Image m_actionBacking = null;
    [SerializeField]
    private Text m_actionText = null;

    private int m_saveSlot;
    private GameSave m_gameSave;
    private ButtonHandler m_onButton;

    // MEMBER METHODS

    public void Initialize(int saveSlot, GameSave gameSave, ButtonHandler onButton)
    {
        m_saveSlot = saveSlot;
        m_gameSave = gameSave;
        m_onButton = onButton;

        // An existing save enables play and turns the action button into a red Delete.
        if (m_gameSave != null)
        {
            m_nameText.text = m_gameSave.player.playerName;
            m_nameText.enabled = true;
            VocationData vocationData = VocationData.GetVocation(m_gameSave.player.vocation);
            if (vocationData != null)
            {
                m_symbolImage.sprite = vocationData.characteristic.icon;
                m_symbolImage.enabled = true;
                m_vocationText.text = vocationData.characteristic.display;
                m_vocationText.enabled = true;
            }
            else
            {
                // An unknown vocation is logged and its icon and text are hidden, but play stays
                // enabled.
                Debug.LogError("Save vocation is invalid: " + m_gameSave.player.playerName + "[" + m_gameSave.player.vocation + "]");
                m_symbolImage.enabled = false;
                m_vocationText.enabled = false;
            }

            m_playButton.targetInteractable = true;
            m_actionBacking.color = Color.red;
            m_actionText.text = "Delete";
            m_actionButton.targetInteractable = true;
        }
        else
        {
            // An empty slot disables play and turns the action button into a green Create.
            m_symbolImage.enabled = false;
            m_nameText.enabled = false;
            m_vocationText.enabled = false;
            m_playButton.targetInteractable = false;
            m_actionBacking.color = Color.green;
            m_actionText.text = "Create";
            m_actionButton.targetInteractable = true;
        }
    }

    public void OnPlayButton()
    {
        // The handler gets the save itself, so it can tell whether ACTION means delete or create.
        if (m_onButton != null)
            m_onButton(Button.PLAY, m_saveSlot, m_gameSave);
        else
            Debug.LogError("Save button delegate missing: " + m_saveSlot.ToString());
    }

    public void OnActionButton()
    {
        if (m_onButton != null)
            m_onButton(Button.ACTION, m_saveSlot, m_gameSave);
        else
            Debug.LogError("Save button delegate missing: " + m_saveSlot.ToString());
    }
}
}
