/*
 * Drives one row of an inventory or shop list: its icon, name, rate, value icons, and an action
 * area shown either as a clickable button or as a plain label. Initialize places the row under its
 * list once. Each Refresh variant then decides whether the row is active, builds the action text
 * and hands everything to the private Refresh. That method stores the slot, index and handlers
 * that the item and action button callbacks later use. A row whose action handler is null shows
 * its action as a label, so unaffordable offers cannot be clicked.
 */
namespace Dungeon
{
    using QuareVia;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Monobehaviour that handles slot item display.
    /// Called by the inventory and shop.
    /// </summary>
    public class SlotItemModel : MonoBehaviour
    {
        //
        // Serialized Settings
        //
        [SerializeField]
        [Header("UI")]
        private RectTransform m_rectTransform;

        [Header("Actions")]
        [SerializeField]
        private InputButton m_itemButton;
        [SerializeField]
        private InputButton m_actionButton;
        /// <summary>
        /// The button sprite is switched to green for buy, refill and repair, and to red for sell.
        /// </summary>
        [SerializeField]
        private Image m_actionButtonImage;
        [SerializeField]
        private Text m_actionButtonText;
        [SerializeField]
        private Text m_actionLabelText;

        [Header("Display")]
        [SerializeField]
        private Text m_displayName;
        [SerializeField]
        private Outline m_outline;
        [SerializeField]
        private Image m_image;
        /// <summary>
        /// Overlay shown for inactive or empty rows.
        /// </summary>
        [SerializeField]
        private Image m_disabled;

        [Header("Details")]
        [SerializeField]
        private Text m_rate;
        /// <summary>
        /// Models are filled in order from the slot's values; any models beyond that count are
        /// hidden.
        /// </summary>
        [SerializeField]
        private List<SlotValueModel> m_values;

        [Header("Sprites")]
        [SerializeField]
        private Sprite m_greenButton;
        [SerializeField]
        private Sprite m_redButton;

        //
        // Public Delegate
        //
        public delegate void SelectHandler(SlotInterface slotObj, int slotIndex);
        public delegate void ActionHandler(SlotInterface slotObj);

        //
        // Private Members
        //
        private Player m_player;
        private SlotInterface m_slotObj;
        /// <summary>
        /// Slot index passed back on selection; -1 except for rows refreshed through RefreshSell.
        /// </summary>
        private int m_slotIndex;
        private SelectHandler m_onSelect;
        private ActionHandler m_onAction;

        //
        // Public API
        //
        public SlotData.Kind slot { get { return m_slotObj.slot; } }
        public SlotInterface slotObj { get { return m_slotObj; } }
        public bool outlined { get { return m_outline.enabled; } }

        /// <summary>
        /// Parents the row under the list without keeping its world position, places it at the
        /// vertical offset, zeroes the horizontal size delta and resets scale. The select handler
        /// is cleared until a Refresh supplies one.
        /// </summary>
        public void Initialize(Player player, RectTransform list, float offset)
        {
            m_player = player;
            m_rectTransform.SetParent(list, false);
            m_rectTransform.localPosition = new Vector2(0f, offset);

            var size = m_rectTransform.sizeDelta;
            size.x = 0f;
            m_rectTransform.sizeDelta = size;

            m_rectTransform.localScale = new Vector3(1f, 1f, 1f);

            m_onSelect = null;
        }

        public void RefreshLabel(BoolVisible blackout, BoolActive disable, SlotInterface slot, SelectHandler onSelect, string label)
        {
            // Label rows pass no action handler, so the text shows as a plain label, and they
            // carry slot index -1.
            Refresh(blackout, disable, slot, -1, onSelect, label, null);
        }

        public void RefreshBuy( Treasure treasure, SlotInterface slot, SelectHandler onSelect, ActionHandler onAction)
        {
            // The row is affordable when the cost is at most the converted gold, e.g. cost 500
            // with 500 gold. Otherwise the row is inactive and the action handler is dropped.
            if(slot.slotCost <= treasure.convertedGold)
            {
                Refresh( BoolVisible.SHOW, BoolActive.ACTIVE, slot, -1, onSelect, "Buy " + string.Format("{0:n0}", slot.slotCost), onAction);
                // Only the affordable branch sets the sprite, since the other branch hides the
                // action button.
                m_actionButtonImage.sprite = m_greenButton;
            }
            else
            {
                // When gold is short, the label reads Cost instead of Buy.
                Refresh( BoolVisible.SHOW, BoolActive.INACTIVE, slot, -1, onSelect, "Cost " + string.Format("{0:n0}", slot.slotCost), null);
            }
        }

        public void RefreshRefill( Treasure treasure, int refillCost, SlotInterface slot, SelectHandler onSelect, ActionHandler onAction)
        {
            // Uses the same affordability rule as RefreshBuy, applied to the refill cost passed
            // in; the label says Refill in both branches.
            if(refillCost <= treasure.convertedGold)
            {
                Refresh( BoolVisible.SHOW, BoolActive.ACTIVE, slot, -1, onSelect, "Refill " + string.Format("{0:n0}", refillCost), onAction);
                m_actionButtonImage.sprite = m_greenButton;
            }
            else
            {
                Refresh( BoolVisible.SHOW, BoolActive.INACTIVE, slot, -1, onSelect, "Refill " + string.Format("{0:n0}", refillCost), null);
            }
        }

        public void RefreshRepair( Treasure treasure, int repairCost, SlotInterface slot, SelectHandler onSelect, ActionHandler onAction)
        {
            // Uses the same affordability rule as RefreshBuy, applied to the repair cost passed
            // in; the label says Repair in both branches.
            if(repairCost <= treasure.convertedGold)
            {
                Refresh( BoolVisible.SHOW, BoolActive.ACTIVE, slot, -1, onSelect, "Repair " + string.Format("{0:n0}", repairCost), onAction);
                m_actionButtonImage.sprite = m_greenButton;
            }
            else
            {
                Refresh( BoolVisible.SHOW, BoolActive.INACTIVE, slot, -1, onSelect, "Repair " + string.Format("{0:n0}", repairCost), null);
            }
        }

        public void RefreshSell( SlotInterface slot, int slotIndex, SelectHandler onSelect, ActionHandler onAction)
        {
            // The sell price comes from Treasure.CashOutGold. Selling is always active and carries
            // the real slot index, so the select handler receives the row's position.
            int cost = Treasure.CashOutGold(slot);
            Refresh( BoolVisible.SHOW, BoolActive.ACTIVE, slot, slotIndex, onSelect, "Sell " + string.Format("{0:n0}", cost), onAction);
            m_actionButtonImage.sprite = m_redButton;
        }

        public void SetOutline(bool outlined)
        {
            m_outline.enabled = outlined;
        }

        public void OnItemButton()
        {
            // Without a handler, the click is logged as an error instead of being invoked.
            if(m_onSelect != null)
            {
                m_onSelect(m_slotObj, m_slotIndex);
            }
            else
            {
                Debug.LogError("Slot selection delegate missing: " + (m_slotObj != null ? m_slotObj.name : "<null>"));
            }
        }

        public void OnActionButton()
        {
            // Without a handler, the action click is logged as an error naming the slot, or <null>
            // for an empty row.
            if(m_onAction != null)
            {
                m_onAction(m_slotObj);
            }
            else
            {
                Debug.LogError("Slot action delegate missing: " + (m_slotObj != null ? m_slotObj.name : "<null>"));
            }
        }

        //
        // MonoBehaviour
        //
        private void Update()
        {
            // refresh each frame
            // to handle equipped red border changing...
            if(m_image.enabled)
            {
                // Turning the Image off and on again runs its disable and enable handling, which
                // marks it for redraw; images that are already hidden stay hidden.
                m_image.enabled = false;
                m_image.enabled = true;
            }
        }

        //
        // Private Implementation
        //
        private void Refresh( BoolVisible blackout, BoolActive disable, SlotInterface slot, int slotIndex, SelectHandler onSelect, string action, ActionHandler onAction)
        {
            // State is stored first, so the button callbacks use this slot and these handlers even
            // for an empty row.
            m_slotObj = slot;
            m_slotIndex = slotIndex;
            m_onSelect = onSelect;
            m_onAction = onAction;

            if(m_slotObj != null)
            {
                // interface on top
                m_itemButton.targetInteractable = true;

                // outline off bottom
                m_outline.enabled = false;
                    
                // action
                if(m_onAction != null)
                {
                    // With a handler, the button shows the action text and the label is hidden;
                    // without one, the label shows it instead.
                    m_actionButton.gameObject.SetActive(true);
                    m_actionButtonText.text = action;
                    m_actionLabelText.gameObject.SetActive(false);
                }
                else
                {
                    m_actionLabelText.gameObject.SetActive(true);
                    m_actionLabelText.text = action;
                    m_actionButton.gameObject.SetActive(false);
                }

                // disable
                m_disabled.gameObject.SetActive(disable == BoolActive.INACTIVE);

                // display image
                SlotDisplay display = m_slotObj.GetSlotDisplay(m_player != null ? m_player.level : 0);
                // Icon, material and fill come from the slot's display for the player's level, or
                // for level 0 when there is no player.
                m_image.sprite = display.icon;
                m_image.material = display.material;
                m_image.fillAmount = display.fill;
                m_image.enabled = true;

                // Counts the value models filled so far; the loop after the branch hides the rest.
                int valueIndex = 0;

                // percentage
                if(blackout == BoolVisible.SHOW)
                {
                    // Shown rows get the real name and a white tint. The blackout branch below
                    // hides the item's identity with a fixed name, a black tint and no values.
                    m_displayName.text = m_slotObj.slotDisplayName;
                    m_image.color = Color.white;

                    // percent
                    if(!string.IsNullOrEmpty(display.rate))
                    {
                        // The rate text appears only when the display supplies one.
                        m_rate.text = display.rate;
                        m_rate.color = Color.white;
                        m_rate.enabled = true;
                    }
                    else
                    {
                        m_rate.enabled = false;
                    }

                    // fill in data
                    List<SlotValueData> values;

                    // Values use the player's level and attributes, or level 0 and null attributes
                    // when there is no player.
                    if (m_player != null)
                    {
                        values = m_slotObj.GetSlotValues(m_player.level, m_player.GetAttributes());
                    }
                    else
                    {
                        values = m_slotObj.GetSlotValues(0, null);
                    }

                    // Fills up to the shorter of the two lists, e.g. 2 values and 4 models fill
                    // models 0 and 1.
                    while(valueIndex < values.Count && valueIndex < m_values.Count)
                    {
                        SlotValueData data = values[valueIndex];
                        SlotValueModel value = m_values[valueIndex];
                        value.icon.sprite = data.icon;
                        value.icon.enabled = true;
                        value.value.text = data.text;
                        value.value.enabled = true;
                        valueIndex++;
                    }
                }
                else
                {
                    m_displayName.text = "UNKNOWN NAME";
                    m_image.color = Color.black;
                    m_rate.enabled = false;
                }

                // disable remaining
                while(valueIndex < m_values.Count)
                {
                    // Hides every model not filled above, which is all of them in blackout.
                    SlotValueModel value = m_values[valueIndex];
                    value.icon.enabled = false;
                    value.value.enabled = false;
                    valueIndex++;
                }
            }
            else
            {
                // Empty rows are always shown disabled and non-interactive. The action text
                // appears as a label whatever handler was passed.
                m_disabled.gameObject.SetActive(true);

                // interface on top
                m_itemButton.targetInteractable = false;

                // outline off bottom
                m_outline.enabled = false;

                // empty
                m_displayName.text = "UNKNOWN NAME";

                // action
                m_actionLabelText.gameObject.SetActive(true);
                m_actionLabelText.text = action;
                m_actionButton.gameObject.SetActive(false);

                // display image
                m_image.enabled = false;

                // percentage
                m_rate.enabled = false;

                // disable
                foreach (SlotValueModel value in m_values)
                {
                    value.icon.enabled = false;
                    value.value.enabled = false;
                }
            }
        }

        private string GetTraitText(int trait)
        {
            if(trait == 0)
            {
                return "-";
            }
            else
            {
                return ((trait > 0) ? "+" : string.Empty) + trait;
            }
        }
    }
}
