using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    /// <summary>
    /// Serializable so each pair can be assigned in the inspector array. Each entry pairs a ready
    /// slot widget with its auto-use check.
    /// </summary>
    [Serializable]
    public struct ReadySlotModels
    {
        // PROPERTIES

        // Slot model
        public SlotModel slotModel { get { return m_slotModel; } }

        // Check model
        public AutoCheckModel checkModel { get { return m_checkModel; } }


        // DATA

        // Slot model
        [SerializeField]
        SlotModel m_slotModel;

        // Check model
        [SerializeField]
        AutoCheckModel m_checkModel;
    }


    /// <summary>
    /// Popup listing attributes, traits, worn gear and ready slots; every widget field is wired in
    /// the inspector.
    /// </summary>
    public class SummaryModel : PopupModel
    {
        // Player
        Player m_player;


        // DATA

        // Attribute
        [SerializeField, Header("Attributes")]
        AttributeModel m_attributeModel;

        // Traits
        [SerializeField, Header("Traits")]
        TraitModel m_defense;
        [SerializeField]
        TraitModel m_speed;
        [SerializeField]
        TraitModel m_magic;
        [SerializeField]
        TraitModel m_dispel;
        [SerializeField]
        TraitModel m_combat;
        [SerializeField]
        TraitModel m_aim;

        // Slots
        [SerializeField, Header("Slots")]
        SlotModel m_helmet;
        [SerializeField]
        SlotModel m_armor;
        [SerializeField]
        SlotModel m_boot;
        [SerializeField]
        SlotModel m_rightHand;
        [SerializeField]
        SlotModel m_leftHand;
        [SerializeField]
        SlotModel m_ring;
        [SerializeField]
        SlotModel m_scroll;
        [SerializeField]
        SlotModel m_skillWeak;
        [SerializeField]
        SlotModel m_skillStrong;

        // Ready
        [SerializeField, Header("Ready")]
        ReadySlotModels[] m_readyModels;

        // Choices popup
        [SerializeField, Header("Popups")]
        ChooserModel m_chooserModel;

        // Confirm popup
        [SerializeField]
        PopupOneModel m_confirmPopup;


        // METHODS

        // Initialize
        public void Initialize(Player player)
        {
            // Initialize the player
            m_player = player;

            // Initialize the heading
            InitializeHeading("Summary", ExitHandler, Close.YES);

            // Initialize the attributes
            m_attributeModel.Initialize(m_player);

            // Initialize the traits
            InitializeTrait(TraitInfo.Kind.DEFENSE, m_defense);
            InitializeTrait(TraitInfo.Kind.SPEED, m_speed);
            InitializeTrait(TraitInfo.Kind.MAGIC, m_magic);
            InitializeTrait(TraitInfo.Kind.DISPEL, m_dispel);
            InitializeTrait(TraitInfo.Kind.COMBAT, m_combat);
            InitializeTrait(TraitInfo.Kind.AIM, m_aim);

            // Initialize the slots
            InitializeSlot(SlotData.Kind.HELMET, m_helmet);
            InitializeSlot(SlotData.Kind.ARMOR, m_armor);
            InitializeSlot(SlotData.Kind.BOOT, m_boot);
            InitializeSlot(SlotData.Kind.RING, m_ring);
            // The primary item goes in the widget for the dominant hand, so a left-handed hero
            // shows PRIMARY in the left widget. RefreshSlot reuses the kind stored here, so the
            // mapping holds until Initialize runs again.
            if (m_player.hand == BipedModel.Hand.RIGHT)
            {
                InitializeSlot(SlotData.Kind.PRIMARY, m_rightHand);
                InitializeSlot(SlotData.Kind.OFF_HAND, m_leftHand);
            }
            else
            {
                InitializeSlot(SlotData.Kind.OFF_HAND, m_rightHand);
                InitializeSlot(SlotData.Kind.PRIMARY, m_leftHand);
            }
            InitializeSlot(SlotData.Kind.SKILL_WEAK, m_skillWeak);
            InitializeSlot(SlotData.Kind.SKILL_STRONG, m_skillStrong);
            InitializeSlot(SlotData.Kind.SCROLL, m_scroll);

            // Initialize the ready actions
            if (m_readyModels.Length != Inventory.READY_MAXIMUM)
            {
                // Four ready widgets are expected, but a mismatch is only warned. The loops use
                // the array length, so the summary shows as many inventory ready slots as there
                // are widgets.
                Debug.LogWarning(
                    "Summary ready model count mismatch: " +
                    m_readyModels.Length + "!=" + Inventory.READY_MAXIMUM);
            }
            InitializeReady();
        }

        // Show
        public override void Show()
        {
            // Refresh
            RefreshAll();

            // Base
            base.Show();
        }

        // Exit handler (command by close button)
        void ExitHandler()
        {
        }

        // Refresh all controls
        void RefreshAll()
        {
            // Refresh attributes
            m_attributeModel.Refresh();

            // Refresh traits
            Attributes attributes = m_player.GetAttributes();
            RefreshTrait(m_defense, attributes);
            RefreshTrait(m_speed, attributes);
            RefreshTrait(m_magic, attributes);
            RefreshTrait(m_dispel, attributes);
            RefreshTrait(m_combat, attributes);
            RefreshTrait(m_aim, attributes);

            // Refresh slots
            RefreshSlot(m_helmet);
            RefreshSlot(m_armor);
            RefreshSlot(m_boot);
            RefreshSlot(m_ring);
            RefreshSlot(m_rightHand);
            RefreshSlot(m_leftHand);
            RefreshSlot(m_skillWeak);
            RefreshSlot(m_skillStrong);
            RefreshSlot(m_scroll);

            // Refresh ready
            RefreshReady();
        }
        
        // Initialize trait
        void InitializeTrait(TraitInfo.Kind kind, TraitModel model)
        {
            // Initialize the model
            model.Initialize(kind);
        }

        // Refresh trait
        void RefreshTrait(TraitModel model, Attributes attributes)
        {
            // Get the trait
            int trait = attributes.GetTrait(model.trait);

            // Refresh
            model.Refresh(trait);
        }

        // Initialize slot
        void InitializeSlot(SlotData.Kind kind, SlotModel slot)
        {
            int slotLevel;

            // Get the currently selected plunder for this slot
            Plunder plunder = m_player.inventory.GetSlotSelection(kind, out slotLevel);

            // Initialize the slot select model
            BoolActive active = (plunder != null) ? BoolActive.ACTIVE : BoolActive.INACTIVE;
            // An empty label leaves an empty gear slot blank. The slot is active only when
            // something is equipped, so an empty slot's button cannot be clicked.
            slot.Initialize(m_player, active, kind, plunder, String.Empty,
                OnSlotSelect, null);
        }

        // Refresh slot
        void RefreshSlot(SlotModel slot)
        {
            int slotLevel;

            // Get the currently selected plunder for this slot
            Plunder plunder = m_player.inventory.GetSlotSelection(slot.slot, out slotLevel);

            // Refresh
            BoolActive active = (plunder != null) ? BoolActive.ACTIVE : BoolActive.INACTIVE;
            slot.Refresh(active, plunder);
        }
        
        // On slot select handler
        void OnSlotSelect(SlotInterface slotObj, object parameter)
        {
            // Generate the choices and push the popup
            if (slotObj != null)
            {
                // Get the choices
                List<Plunder> choices = m_player.inventory.GetSlotChoices(slotObj.slot);

                // Initialize the model
                m_chooserModel.Initialize(
                    m_player, slotObj.slot, choices, String.Empty,
                    SlotChoiceResult, null);

                // Push the popup
                InterfaceStack.PushPopup(m_chooserModel);
            }
            else
            {
                // Normally unreachable, because empty gear slots are not interactable.
                Debug.LogWarning("Slot select plunder null");
            }
        }

        // On choice result
        void SlotChoiceResult(SlotData.Kind slot, bool cancelled, Plunder choice, object parameter)
        { 
            if (!cancelled)
            {
                // Skill and scroll picks are not applied here; the choice is dropped and the
                // player is pointed to the ready slots instead.
                switch (slot)
                {
                    case SlotData.Kind.SKILL_WEAK:
                    case SlotData.Kind.SKILL_STRONG:
                    case SlotData.Kind.SCROLL:
                        {
                            // Message concerning actions
                            m_confirmPopup.Initialize(
                                "Ready Action",
                                "You must use the Ready selections on this Summary to update ready actions.",
                                NoActionHandler, Color.green, "Continue", Close.YES,
                                NoActionHandler, Close.YES);

                            // Push the popup
                            InterfaceStack.PushPopup(m_confirmPopup);
                        }
                        break;

                    // The inventory is changed first so that both the summary and the dungeon
                    // scene redraw from the new selection.
                    default:
                        {
                            // Select the plunder
                            m_player.inventory.SelectPlunder(slot, choice);

                            // Refresh all of the summary
                            RefreshAll();

                            // Refresh the whole dungeon
                            GameScene.instance.RefreshAll();
                        }
                        break;
                }
            }
        }


        // Initialize ready
        void InitializeReady()
        {
            // The index i is both the inventory ready slot index and the parameter returned to
            // OnReadySlotSelect.
            for (int i = 0; i < m_readyModels.Length; i++)
            {
                ReadySlotModels models = m_readyModels[i];
                ReadySlot readySlot = m_player.inventory.GetReadySlot(i);

                // Initialize the slot
                SlotData.Kind kind = (readySlot.plunder != null) ?
                    readySlot.plunder.slotInterface.slot : SlotData.Kind.NONE;
                // An empty ready slot gets kind NONE and shows "Select"; ready slots are always
                // clickable.
                models.slotModel.Initialize(m_player, BoolActive.ACTIVE, kind,
                    readySlot.plunder, "Select", 
                    OnReadySlotSelect, i);

                // Initialize the check
                models.checkModel.Initialize(
                    BoolActive.INACTIVE, i, readySlot.autoUse,
                    OnReadyCheckToggle);
            }
        }

        // Refresh ready
        void RefreshReady()
        {
            for (int i = 0; i < m_readyModels.Length; i++)
            {
                ReadySlot readySlot = m_player.inventory.GetReadySlot(i);

                // Slot model
                m_readyModels[i].slotModel.Refresh(BoolActive.ACTIVE, readySlot.plunder);

                // Check model
                m_readyModels[i].checkModel.Refresh(
                    (readySlot.action != null) && !readySlot.action.selfAction ? 
                    BoolActive.ACTIVE : BoolActive.INACTIVE, readySlot.autoUse);
            }
        }

        // On ready slot select
        void OnReadySlotSelect(SlotInterface slotObj, object parameter)
        {
            // The parameter is the boxed int set in InitializeReady; a value of any other type
            // would throw on unboxing.
            int readySlot = (int)parameter;

            // Make sure still valid choice
            if ((readySlot >= 0) && (readySlot < m_readyModels.Length))
            {
                // Get the ready slot
                ReadySlot slot = m_player.inventory.GetReadySlot(readySlot);

                // Get the choices
                List<Plunder> choices = new List<Plunder>();

                // Add current choice
                if (slot.plunder != null)
                {
                    // The current pick comes first, followed by a null entry that the chooser
                    // labels "Clear". A slot holding one skill, with two other free skills, offers
                    // [current, null, a, b].
                    choices.Add(slot.plunder);

                    // Allow choice to clear
                    choices.Add(null);
                }

                // Add in other available actions
                AddReadySlotPlunder(SlotData.Kind.SKILL_WEAK, choices);
                AddReadySlotPlunder(SlotData.Kind.SKILL_STRONG, choices);
                AddReadySlotPlunder(SlotData.Kind.SCROLL, choices);

                // If there are any selection choices
                if (choices.Count > 0)
                {
                    // Initialize the model
                    m_chooserModel.Initialize(
                        m_player, SlotData.Kind.READY, choices, "Clear",
                        ReadyChoiceResult, readySlot);

                    // Push the popup
                    InterfaceStack.PushPopup(m_chooserModel);
                }
                else
                {
                    // Initialize the model
                    m_confirmPopup.Initialize(
                        "No Free Actions",
                        "You have no further actions to ready beyond any currently ready.",
                        NoActionHandler, Color.green, "Continue", Close.YES,
                        NoActionHandler, Close.YES);

                    // Push the popup
                    InterfaceStack.PushPopup(m_confirmPopup);
                }
            }
            else
            {
                Debug.LogWarning("Ready select index invalid: " + readySlot);
            }
        }

        // No action handler
        void NoActionHandler()
        {
        }

        // Add the items from a plunder slot that are not already selected
        void AddReadySlotPlunder(SlotData.Kind slot, List<Plunder> plunders)
        {
            // Get the matching plunders
            List<Plunder> matches = m_player.inventory.GetSlotChoices(slot);
            // Skips anything above the player's level and anything already in any ready slot,
            // including the one being edited, since it was added first.
            foreach (Plunder plunder in matches)
            {
                // Make sure available for use given level
                if (plunder.slotInterface.IsSlotAvailable(m_player.level))
                {
                    // See if not ready
                    bool selected = false;
                    // A linear scan by reference over all ready slots.
                    for (int i = 0; i < m_readyModels.Length; i++)
                    {
                        ReadySlot readySlot = m_player.inventory.GetReadySlot(i);
                        if (plunder == readySlot.plunder)
                        {
                            selected = true;
                            break;
                        }
                    }

                    // If not already selected, add
                    if (!selected) plunders.Add(plunder);
                }
            }
        }

        // On ready choice result
        void ReadyChoiceResult(SlotData.Kind slot, bool cancelled, Plunder choice, object parameter)
        {
            if (!cancelled)
            {
                int readySlot = (int)parameter;

                // Make sure still valid choice
                if ((readySlot >= 0) && (readySlot < m_readyModels.Length))
                {
                    // Get the ready slot
                    ReadySlot curSlot = m_player.inventory.GetReadySlot(readySlot);

                    // Check actions
                    if (choice as ActionInterface != null)
                    {
                        // Select the choice
                        curSlot.plunder = choice;
                        curSlot.action = choice as ActionInterface;
                    }
                    else
                    {
                        // Clear
                        curSlot.plunder = null;
                        curSlot.action = null;
                    }

                    // Remove auto use if self action or no action
                    if ((curSlot.plunder == null) || curSlot.action.selfAction)
                        curSlot.autoUse = false;

                    // Update the ready slot
                    m_player.inventory.ReadyPlunder(readySlot, curSlot);

                    // Refresh the model
                    RefreshAll();

                    // Refresh the summary of the dungeon
                    GameScene.instance.RefreshAll();
                }
                else
                {
                    // The index is checked again because the popup result arrives after the slot
                    // list may have changed.
                    Debug.LogWarning("Ready choice index invalid: " + readySlot);
                }
            }
        }

        // Ready check toggled
        void OnReadyCheckToggle(int readySlot, bool toggle)
        {
            // Get the ready slot
            ReadySlot curSlot = m_player.inventory.GetReadySlot(readySlot);

            // Check action
            if ((curSlot.action != null) && !curSlot.action.selfAction)
            {
                // Toggle the action
                curSlot.autoUse = toggle;
            }
            else
            {
                // The index is not range-checked here; it comes from the check model, which was
                // initialized with the loop index.
                Debug.LogWarning(
                    "Ready check index invalid of self action: " + readySlot);

                // Clear auto use
                curSlot.autoUse = false;

            }

            // Update the ready slot
            m_player.inventory.ReadyPlunder(readySlot, curSlot);

            // Refresh the model
            RefreshAll();

            // Refresh the summary of the dungeon
            GameScene.instance.RefreshAll();
        }
    }
}
