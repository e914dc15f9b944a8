/*
 * A popup that lists candidate Plunder items for one slot kind, lets the user pick one and reports
 * the result to a ChoiceHandler. Initialize reuses or creates SlotModel rows, hides any rows left
 * over from a larger list, and preselects the first choice. Clicking a row goes through
 * OnChooseSlot, which outlines that row, shows its details and sets up the accept button. Accept
 * pops the popup and passes on the selected choice, while closing the popup reports cancelled with
 * a null choice. Row models are kept and reactivated across Initialize calls instead of being
 * created again.
 */
using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using System.Collections.Generic;

namespace Dungeon
{
    public class ChooserModel : PopupModel
    {
        /// <summary>
        /// cancelled is true with a null choice when the popup is dismissed or the selection is
        /// invalid.
        /// </summary>
        public delegate void ChoiceHandler(SlotData.Kind slot, bool cancelled, Plunder choice, object parameter);

        [Header("Slots")]
        [SerializeField] private RectTransform m_slotContainer;
        [SerializeField] private SlotModel m_slotPrefab;
        [SerializeField] private SlotDetailModel m_detailModel;
        [Header("Buttons")]
        [SerializeField] private InputButton m_acceptInput;
        [SerializeField] private Image m_acceptBackground;
        [SerializeField] private Text m_acceptText;

        private Player m_player = null;
        private SlotData.Kind m_slot = SlotData.Kind.NONE;
        private SlotData m_slotData = null;
        private List<Plunder> m_choices = null;
        private ChoiceHandler m_handler = null;
        private object m_parameter = null;
        private List<SlotModel> m_slotModels = new List<SlotModel>();
        /// <summary>
        /// Vertical distance between rows, set in Initialize from the prefab height.
        /// </summary>
        private float m_nextSlotY = 0f;
        /// <summary>
        /// Index into m_choices, or -1 when nothing is selected.
        /// </summary>
        private int m_selection = 0;

        public void Initialize(Player player, SlotData.Kind slot, List<Plunder> choices, string emptyText, ChoiceHandler handler, object parameter)
        {
            m_player = player;
            m_slot = slot;
            m_slotData = SlotData.GetData(slot);
            // The heading's close action runs ExitHandler, so dismissing the popup reports a
            // cancellation.
            InitializeHeading(m_slotData.display, new PopupHandler(ExitHandler), PopupModel.Close.YES);
            m_selection = (choices.Count > 0) ? 0 : -1;
            m_choices = choices;
            m_handler = handler;
            m_parameter = parameter;
            // Configure positioning
            // The row pitch is the prefab height plus an 8-unit gap. With a height of 60, rows sit
            // at y 0, -68, -136.
            m_nextSlotY = m_slotPrefab.GetComponent<RectTransform>().rect.height + 8f;
            // Update slot contents
            for (int i = 0; i < m_choices.Count; ++i)
            {
                SlotModel slotModel = GetSlot(i);
                // All rows share one slot kind and call OnChooseSlot when clicked.
                slotModel.Initialize(m_player, BoolActive.ACTIVE, slot, m_choices[i], emptyText, OnChooseSlot, null);
            }
            // Sets the content height for this many rows and hides any extra rows.
            SetListSize(m_choices.Count);
            // Preselects the first row. An empty list passes null instead, which ends in the
            // warning branch with the accept button disabled.
            OnChooseSlot((m_choices.Count > 0) ? m_slotModels[0].slotObj : null, null);
        }

        public void ButtonChoiceAccepted()
        {
            // The popup is removed before the handler runs, and on the error path before
            // ExitHandler too.
            InterfaceStack.PopPopup();
            // An out-of-range selection is logged and then reported as a cancellation.
            if (m_selection >= 0 && m_selection < m_choices.Count)
            {
                if (m_handler != null)
                {
                    m_handler(m_slot, false, m_choices[m_selection], m_parameter);
                }
            }
            else
            {
                Debug.LogError("Chooser selection out of range");
                ExitHandler();
            }
        }

        private SlotModel GetSlot(int index)
        {
            SlotModel slot;
            if (index < m_slotModels.Count)
            {
                slot = m_slotModels[index];
                slot.gameObject.SetActive(true);
            }
            else
            {
                slot = Instantiate(m_slotPrefab);
                // New rows are placed by index at y = index * -pitch; reused rows keep the
                // position they were given when created.
                slot.InitializeInList(m_slotContainer, index * -m_nextSlotY);
                slot.button.tutorialExempt = true;
                m_slotModels.Add(slot);
            }
            return slot;
        }

        private void SetListSize(int index)
        {
            // Content height is count * pitch + 8, so 3 rows at pitch 68 give 212.
            m_slotContainer.sizeDelta = new Vector2(0f, index * m_nextSlotY + 8f);
            // Starts at the current count and hides every row left over from an earlier, longer
            // list.
            for (; index < m_slotModels.Count; ++index)
            {
                m_slotModels[index].gameObject.SetActive(false);
            }
        }

        private void ExitHandler()
        {
            if (m_handler != null)
            {
                m_handler(m_slot, true, null, m_parameter);
            }
        }

        private void OnChooseSlot(SlotInterface slotObj, object parameter)
        {
            SlotModel chosenModel = null;
            m_selection = -1;
            for (int i = 0; i < m_choices.Count; ++i)
            {
                SlotModel model = m_slotModels[i];
                // Rows are matched by reference to their slotObj, and only the first
                // m_choices.Count rows are searched, so hidden rows never match.
                if (ReferenceEquals(slotObj, model.slotObj))
                {
                    chosenModel = model;
                    m_selection = i;
                    model.SetOutline(true);
                }
                else
                {
                    model.SetOutline(false);
                }
            }
            // Refresh view
            if (chosenModel != null)
            {
                m_detailModel.Initialize(m_player.level, m_player.GetAttributes(), chosenModel.slotObj);
                // A row with an item, or a slot kind that has no clear text, gives a green equip
                // button; an empty row in a slot kind that has clear text gives a red clear button
                // instead.
                if (chosenModel.slotObj != null || string.IsNullOrEmpty(m_slotData.clearText))
                {
                    // Equip the slot item or empty
                    m_acceptText.text = m_slotData.equipText;
                    m_acceptBackground.color = Color.green;
                    // Equip is enabled only for a present item that passes IsSlotAvailable at the
                    // player's level.
                    m_acceptInput.targetInteractable = chosenModel.slotObj != null && chosenModel.slotObj.IsSlotAvailable(m_player.level);
                }
                else
                {
                    // Clear the slot
                    m_acceptText.text = m_slotData.clearText;
                    m_acceptBackground.color = Color.red;
                    // Clearing the slot is always allowed.
                    m_acceptInput.targetInteractable = true;
                }
            }
            else
            {
                // The cast picks the string overload of Initialize and passes null.
                m_detailModel.Initialize((string)null);
                m_acceptText.text = m_slotData.equipText;
                m_acceptBackground.color = Color.green;
                m_acceptInput.targetInteractable = false;
                // Only log an error if assigning a non-null slot object
                if (slotObj != null)
                {
                    Debug.LogError("Choose slot not found");
                }
                else
                {
                    Debug.LogWarning("Choose slot object null");
                }
            }
        }
    }
}
