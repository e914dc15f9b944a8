/*
 * Designer-edited asset describing a shield: plunder and gadget data, shielding base traits and
 * biped sprites. Its explicit SlotInterface members work out cost, name, display and details from
 * the asset alone, and Shield instances forward to them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    //
    // Serializable Shield data that can create instances
    //

    public class ShieldData : ScriptableObject, SlotInterface
    {
        /// <summary>
        /// Shield.SetupFactory passes this path as the resource folder.
        /// </summary>
        public const string    RESOURCE_FOLDER = "Dungeon/Plunders/OffHands/Shields";

        [SerializeField] private PlunderData    m_plunder;
        [SerializeField] private GadgetData     m_gadget;

        [Header ("Shielding")]
        [SerializeField] private ShieldingData  m_shielding;

        [Header ("Biped")]
        [SerializeField] private BipedWeapon    m_sprites;

        //
        // Accessors
        //

        public PlunderData plunder => m_plunder;
        public GadgetData gadget => m_gadget;

        public ShieldingData shielding => m_shielding;

        public BipedWeapon sprites => m_sprites;

        //
        // SlotInterface

        SlotData.Kind SlotInterface.slot => m_plunder.slot;

        /// <summary>
        /// An asset named Buckler gives "ShieldData:Buckler".
        /// </summary>
        string SlotInterface.slotKey => GetType().Name + ":" + name;

        bool SlotInterface.slotScarce => m_plunder.scarce;

        int SlotInterface.slotCost => m_plunder.GetBoostCost (m_gadget.boost);

        string SlotInterface.slotDisplayName => m_plunder.GetDisplayName (m_gadget.boost);

        bool SlotInterface.IsSlotAvailable (int level) => true;

        SlotDisplay SlotInterface.GetSlotDisplay (int level)
        {
            // Shields never show an aspect icon. The rate is "+" plus the boost bonus, or empty
            // when there is no boost.
            return new SlotDisplay()
            {
                icon = m_plunder.uiSprite,
                material = m_gadget.aspectData.aspectAnim.uiMaterial,
                fill = 1.0f,
                aspect = null,
                rate = (m_gadget.boost != null) ? ("+" + m_gadget.boost.bonus) : string.Empty
            };
        }

        string SlotInterface.GetSlotDetail (int level, Attributes attributes)
        {
            var detail = new SlotDetail (m_plunder, m_gadget.boost);
            detail.SetGadget (m_gadget, m_shielding.baseTraits);
            detail.SetResistance (m_gadget.boost);
            return detail.text;
        }

        /// <summary>
        /// Slot values are the gadget's base values for the shielding's base traits, whatever the
        /// level or attributes.
        /// </summary>
        List<SlotValueData> SlotInterface.GetSlotValues (int level, Attributes attributes) => m_gadget.GetBaseValues (m_shielding.baseTraits);

        string SlotInterface.name => name;
    }
}
