/*
 * Drives one entry of a sortable list filter: an icon, a name, and an outline that marks the
 * chosen entry. Initialize places the entry under its list. Refresh then stores the list object
 * and handler and either shows the entry or clears it. The list button passes the stored object
 * back to the handler, and a null object gives a blank, non-interactive entry.
 */
namespace Dungeon
{
    using QuareVia;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Monobehaviour that handles slot list display.
    /// Called by the inventory and shop.
    /// Used to show when a sortable list filter is active.
    /// </summary>
    public class SlotListModel : MonoBehaviour
    {
        //
        // Serialized Settings
        //
        [SerializeField]
        [Header("UI")]
        private RectTransform m_rectTransform;

        [Header("Display")]
        [SerializeField]
        private InputButton m_itemButton;
        [SerializeField]
        private Outline m_outline;
        [SerializeField]
        private Image m_image;
        [SerializeField]
        private Text m_label;

        //
        // Public Delegate
        //
        public delegate void SelectHandler(SlotListInterface slotObj);

        //
        // Private Members
        //
        private SlotListInterface m_slotObj;
        private SelectHandler m_onSelect;

        //
        // Public API
        //
        public SlotData.Kind slot { get { return m_slotObj.slot; } }
        public SlotListInterface slotObj { get { return m_slotObj; } }
        public bool outlined { get { return m_outline.enabled; } }

        /// <summary>
        /// Uses the same layout step as the item rows: parent without keeping world position, set
        /// the vertical offset, zero the horizontal size delta and reset scale. The handler stays
        /// cleared until Refresh.
        /// </summary>
        public void Initialize( RectTransform list, float offset)
        {
            m_rectTransform.SetParent(list, false);
            m_rectTransform.localPosition = new Vector2(0f, offset);

            var size = m_rectTransform.sizeDelta;
            size.x = 0f;
            m_rectTransform.sizeDelta = size;

            m_rectTransform.localScale = new Vector3(1f, 1f, 1f);

            m_onSelect = null;
        }

        public void Refresh( SlotListInterface slot, SelectHandler onSelect)
        {
            m_slotObj = slot;
            m_onSelect = onSelect;

            // The outline is turned off on every refresh, so the selected entry must be marked
            // again with SetOutline after each Refresh.
            if(m_slotObj != null)
            {
                // interface on top
                m_itemButton.targetInteractable = true;

                // outline off bottom
                m_outline.enabled = false;

                // text
                m_label.text = m_slotObj.listName;

                // image
                m_image.sprite = m_slotObj.listIcon;
                // Fill is forced to full for every list icon.
                m_image.fillAmount = 1f;
                m_image.enabled = true;
            }
            else
            {
                // interface on top
                m_itemButton.targetInteractable = false;

                // outline off bottom
                m_outline.enabled = false;

                // empty
                m_label.text = string.Empty;

                // image
                m_image.enabled = false;
            }
        }

        public void SetOutline(bool outlined)
        {
            m_outline.enabled = outlined;
        }

        //
        // Action
        //
        public void OnListButton()
        {
            // A missing handler is logged as an error with the object's name, or <null> for an
            // empty entry.
            if(m_onSelect != null)
            {
                m_onSelect(m_slotObj);
            }
            else
            {
                Debug.LogError("Slot list selection delegate missing: " + (m_slotObj != null ? m_slotObj.name : "<null>"));
            }
        }
    }
}
