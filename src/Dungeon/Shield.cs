/*
 * Wraps a ShieldData asset as an off-hand plunder that supplies only slot information and base
 * traits, with no action, assault or cooldown. SetupFactory registers Factory with Plunder for the
 * Shield/ShieldData pair. Factory checks its inputs and runs InitializeShield, which passes shared
 * off-hand state to InitializeOffHand before keeping the asset. Slot queries forward to the
 * asset's explicit SlotInterface members, except the detail text, which adds this instance's
 * condition.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    //
    // An off-hand Shield script
    //

    public class Shield : OffHand, SlotInterface
    {
        /// <summary>
        /// Shared by all instances and assigned in SetupFactory.
        /// </summary>
        private static PlunderResource<Shield, ShieldData> s_resources;

        private ShieldData  m_data;
        /// <summary>
        /// The same object as m_data, typed as SlotInterface to reach the asset's explicitly
        /// implemented members.
        /// </summary>
        private SlotInterface   m_dataSlot;

        /// <summary>
        /// Private, so instances come only from Factory.
        /// </summary>
        private Shield()
        { }

        //
        // Set up the unity object factory
        //

        public static void SetupFactory ()
        {
            s_resources = new PlunderResource<Shield,ShieldData> (Factory, ShieldData.RESOURCE_FOLDER);
            Plunder.AddFactory (typeof (Shield), typeof (ShieldData), s_resources);
        }

        //
        // Factory - called by InterfaceFactory to create an instance from data
        //

        private static Shield Factory (ScriptableObject data, PlunderSave save)
        {
            Shield newClass = null;

            // The type checks are exact, so subclasses are rejected. On failure an error is logged
            // and null is returned.
            if (data == null)
                Debug.LogError ("Shield data missing");
            else if (data.GetType() != typeof (ShieldData))
                Debug.LogError ("Shield data mismatch: " + data.GetType().Name);
            else if (save != null && save.GetType() != typeof (PlunderSave))
                Debug.LogError ("Shield save mismatch: " + save.GetType().Name);
            else
            {
                newClass = new Shield();
                newClass.InitializeShield (data as ShieldData, save);
            }

            return newClass;
        }

        //
        // Initialize the Shield
        //

        private void InitializeShield (ShieldData data,
                                       PlunderSave save)
        {
            InitializeOffHand (data.name, data.plunder, data.gadget, save);

            m_data = data;
            m_dataSlot = m_data;
        }

        //
        // Get save data that will allow creation at a later time
        //

        public override PlunderSave GetSave ()
        {
            // Only the type, the asset name and the degradation are saved. Everything else comes
            // from the asset again on reload.
            return new PlunderSave()
            {
                type = GetType().Name,
                variant = m_data.name,
                degrade = degradation,
            };
        }

        //
        // SlotInterface - virtuals that return displayable info
        //

        public override SlotInterface slotInterface => this;

        //
        // How much it costs
        //

        protected override int fullGadgetCost => m_dataSlot.slotCost;

        //
        // Base gadget traits.
        //

        protected override IEnumerable<TraitTune> GetBaseTraits ()
        {
            // Base traits come from the gadget, given the shielding's base traits.
            return m_data.gadget.GetBaseTraits (m_data.shielding.baseTraits);
        }

        //
        // 2D biped elements
        //

        public override BipedWeapon bipedSprites => m_data.sprites;

        //
        // SlotInterface

        SlotData.Kind SlotInterface.slot => m_dataSlot.slot;

        string SlotInterface.slotKey => m_dataSlot.slotKey;

        bool SlotInterface.slotScarce => m_dataSlot.slotScarce;

        int SlotInterface.slotCost => m_dataSlot.slotCost;

        string SlotInterface.slotDisplayName => m_dataSlot.slotDisplayName;

        bool SlotInterface.IsSlotAvailable (int level) => m_dataSlot.IsSlotAvailable (level);

        /// <summary>
        /// Shields have no cooldown, so the asset's full-fill display is used unchanged.
        /// </summary>
        SlotDisplay SlotInterface.GetSlotDisplay (int level) => m_dataSlot.GetSlotDisplay (level);

        string SlotInterface.GetSlotDetail (int level, Attributes attributes)
        {
            var detail = new SlotDetail (m_data.plunder, m_data.gadget.boost);
            // Unlike the asset's own detail, this passes the current condition. No attack or
            // damage lines are added for a shield.
            detail.SetGadget (m_data.gadget, m_data.shielding.baseTraits, condition);
            detail.SetResistance (m_data.gadget.boost);
            return detail.text;
        }

        List<SlotValueData> SlotInterface.GetSlotValues (int level, Attributes attributes) => m_dataSlot.GetSlotValues (level, attributes);

        string SlotInterface.name => name;
    }
}
