/*
 * Displays one slot in the dungeon UI as an icon, optional rate text, a row of value icons and a
 * disabled overlay, with a button that reports a selection. Initialize stores the player, slot
 * kind, empty-slot text, select handler and handler parameter, and then calls Refresh. Refresh can
 * be called again with a new active state and plunder, and it takes the shown slot object from
 * that plunder each time. OnButton passes this slot object and the stored parameter back to the
 * handler. InitializeInList places the panel inside a list at a given vertical offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    // Dungeon
    //
    // Dungeon slot model covering dungeon ready slot display
    //
    public class SlotModel : MonoBehaviour
    {
        // TYPES

        // Select handler
        public delegate void SelectHandler(SlotInterface slotObj, object parameter);

        // PROPERTIES

        // Slot
        public SlotData.Kind slot { get { return m_slot; } }

        // Slot object
        public SlotInterface slotObj { get { return m_slotObj; } }

        // Button
        public InputButton button { get { return m_button; } }

        // UI
        [SerializeField, Header("UI")]
        RectTransform m_rectTransform;

        // Button
        [SerializeField, Header("Button")]
        InputButton m_button;

        // Display
        [SerializeField, Header("Display")]
        Outline m_outline;
        [SerializeField]
        Image m_image;
        /// <summary>
        /// Shows m_emptyText only when there is no slot object.
        /// </summary>
        [SerializeField]
        Text m_label;
        /// <summary>
        /// Overlay is shown when there is no slot object, when the slot is inactive, or when the
        /// object is unavailable at the player's level.
        /// </summary>
        [SerializeField]
        Image m_disabled;

        // Details
        [SerializeField, Header("Details")]
        Text m_rate;
        /// <summary>
        /// Rows are filled in order from GetSlotValues, and any rows left over are hidden.
        /// </summary>
        [SerializeField]
        List<SlotValueModel> m_values;

        // Player
        Player m_player;

        // Slot
        SlotData.Kind m_slot;
        string m_emptyText;
        /// <summary>
        /// Set by each Refresh. It is null when the plunder is null or has no slot interface, and
        /// it is what OnButton hands to the handler.
        /// </summary>
        SlotInterface m_slotObj;
        SelectHandler m_onSelect;
        /// <summary>
        /// Opaque value returned unchanged to the handler, such as a ready-slot index.
        /// </summary>
        object m_parameter;

        
        // METHODS

        // Initialize in list
        public void InitializeInList(RectTransform list, float offset)
        {
            // Set parent
            m_rectTransform.SetParent(list, false);

            // Set position
            m_rectTransform.localPosition = new Vector2(8f, offset - 8f);

            // Set scale
            m_rectTransform.localScale = new Vector3(1f, 1f, 1f); 
        }

        // Initialize
        public void Initialize(
            Player player, BoolActive active,
            SlotData.Kind slot, Plunder plunder, string emptyText,
            SelectHandler onSelect, object parameter)
        {
            m_player = player;
            m_slot = slot;
            m_emptyText = emptyText;

            // Check mismatch
            if ((plunder != null) && (plunder.slotInterface != null) &&
                (slot != SlotData.Kind.READY) &&
                (plunder.slotInterface.slot != slot))
            {
                // A mismatch is only logged and initialization carries on. READY slots skip this
                // check.
                Debug.LogError(
                    "Slot kind mismatch: " + plunder.slotInterface.slot + 
                    " != " + slot);
            }

            m_onSelect = onSelect;
            m_parameter = parameter;

            // Refresh the state
            Refresh(active, plunder);
        }

        // Refresh
        public void Refresh(BoolActive active, Plunder plunder)
        {
            // Get the slot object if any
            m_slotObj = (plunder != null) ? plunder.slotInterface : null;

            // Refresh the button
            if (m_slotObj != null)
            {
                // Disabled if not available
                if (active == BoolActive.ACTIVE)
                {
                    // When active, the overlay follows availability at the player's current level,
                    // while the button stays interactable either way.
                    m_disabled.gameObject.SetActive(
                        !m_slotObj.IsSlotAvailable(m_player.level));

                    m_button.targetInteractable = true;
                }
                else
                {
                    // When inactive, the overlay is always shown and the button is disabled.
                    m_disabled.gameObject.SetActive(true);

                    m_button.targetInteractable = false;
                }
            }

            // Disable the outline
            m_outline.enabled = false;

            // Update the slot
            if (m_slotObj != null)
            {
                // Get the display
                SlotDisplay display = 
                    m_slotObj.GetSlotDisplay(m_player.level);

                // Update the icon
                m_image.sprite = display.icon;
                m_image.material = display.material;
                // The fill value from the display drives the Image fillAmount.
                m_image.fillAmount = display.fill;
                m_image.enabled = true;

                // Hide the label
                m_label.enabled = false;

                // Update the rate
                if (!String.IsNullOrEmpty(display.rate))
                {
                    m_rate.text = display.rate;
                    // The colour is reset to white on every refresh that shows a rate.
                    m_rate.color = Color.white;
                    m_rate.enabled = true;
                }
                else
                {
                    m_rate.enabled = false;
                }

                // Update the values
                List<SlotValueData> values = m_slotObj.GetSlotValues(
                    m_player.level, m_player.GetAttributes());
                int used;
                // Fills only up to the shorter of the two lists. For example, 2 values and 4 rows
                // fill rows 0 and 1, and the next loop hides rows 2 and 3. With 5 values and 4
                // rows, the fifth value is not shown.
                for (used = 0; (used < values.Count) && (used < m_values.Count); used++)
                {
                    SlotValueData value = values[used];
                    SlotValueModel model = m_values[used];

                    model.icon.sprite = value.icon;
                    model.icon.enabled = true;
                    model.value.text = value.text;
                    model.value.enabled = true;
                }

                // Disable unused values
                for (; used < m_values.Count; used++)
                {
                    // Continues from the index where the fill loop stopped.
                    SlotValueModel model = m_values[used];

                    model.icon.enabled = false;
                    model.value.enabled = false;
                }
            }
            else
            {
                // No slot
                m_disabled.gameObject.SetActive(true);

                // Can be inactive unless ready
                m_button.targetInteractable = (active == BoolActive.ACTIVE);

                // Icon is empty
                m_outline.enabled = false;
                // The image is hidden rather than cleared, so the old sprite remains assigned.
                m_image.enabled = false;

                // Display label if required
                if (!String.IsNullOrEmpty(m_emptyText))
                {
                    // Without empty text the slot shows nothing but the overlay.
                    m_label.text = m_emptyText;
                    m_label.enabled = true;
                }
                else
                    m_label.enabled = false;

                // No rate attached
                m_rate.enabled = false;

                // No values attached
                foreach (SlotValueModel model in m_values)
                {
                    // An empty slot hides every value row.
                    model.icon.enabled = false;
                    model.value.enabled = false;
                }

                if (plunder != null)
                {
                    // Reaching this branch with a non-null plunder means its slotInterface was
                    // null. The error is logged and the slot still shows as empty.
                    Debug.LogError("Slot plunder interface missing: " + plunder.name);
                }
            }
        }

        // Set outline
        public void SetOutline(bool outlined)
        {
            // Only this method enables the outline, and every Refresh turns it off again.
            m_outline.enabled = outlined;
        }

        // OnButton (command by button)
        public void OnButton()
        {
            if (m_onSelect != null)
            {
                // For an empty slot, the handler receives a null slot object.
                m_onSelect(m_slotObj, m_parameter);
            }
            else
            {
                Debug.LogError(
                    "Slot selection delegate missing: " +
                    ((m_slotObj != null) ? m_slotObj.name : "<null>"));
            }
        }

        // Get trait text
        string GetTraitText(int trait)
        {
            // Zero gives "-", 3 gives "+3", and -2 gives "-2", where the minus sign comes from
            // ToString.
            return (trait == 0) ? "-" : 
                (((trait > 0) ? "+" : String.Empty) + trait.ToString());
        }
    }
}
