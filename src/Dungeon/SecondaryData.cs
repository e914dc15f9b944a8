/*
 * Designer-edited asset describing a secondary: plunder and gadget data, the projectile assault,
 * biped sprites and an optional animation. Secondary instances read it through the accessors. They
 * also forward most slot queries to its explicit SlotInterface members, which build cost, name,
 * display and detail from the asset alone, always with full fill.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    //
    // Serializable Secondary data that can create instances
    //

    public class SecondaryData : ScriptableObject, SlotInterface
    {
        /// <summary>
        /// Secondary.SetupFactory passes this path to PlunderResource as the resource folder.
        /// </summary>
        public const string    RESOURCE_FOLDER = "Dungeon/Plunders/OffHands/Secondaries";

        [SerializeField] private PlunderData    m_plunder;
        [SerializeField] private GadgetData     m_gadget;

        [Header ("Projectile")]
        [SerializeField] private AssaultData    m_projectile;

        [Header ("Biped")]
        [SerializeField] private BipedWeapon    m_sprites;

        [SerializeField] private string         m_animation;
        [SerializeField] private bool           m_showTrail;

        //
        // Accessors
        //

        public PlunderData plunder => m_plunder;
        public GadgetData gadget => m_gadget;
        /// <summary>
        /// The projectile field is exposed under the name assault.
        /// </summary>
        public AssaultData assault => m_projectile;

        public BipedWeapon sprites => m_sprites;
        public string animation => m_animation;
        public bool showTrail => m_showTrail;

        //
        // SlotInterface
        //

        SlotData.Kind SlotInterface.slot => m_plunder.slot;

        /// <summary>
        /// Combines the type and asset name, so an asset named Sling gives "SecondaryData:Sling".
        /// </summary>
        string SlotInterface.slotKey => GetType().Name + ":" + name;

        bool SlotInterface.slotScarce => m_plunder.scarce;

        int SlotInterface.slotCost => m_plunder.GetBoostCost (m_gadget.boost);

        string SlotInterface.slotDisplayName => m_plunder.GetDisplayName (m_gadget.boost);

        bool SlotInterface.IsSlotAvailable (int level) => true;

        SlotDisplay SlotInterface.GetSlotDisplay (int level)
        {
            var display = new SlotDisplay();

            display.icon = m_plunder.uiSprite;
            display.material = m_gadget.aspectData.aspectAnim.uiMaterial;
            display.fill = 1.0f;

            AspectInfo aspect = null;
            // A critical assault on the gadget boost overrides the projectile's damage aspect. The
            // aspect icon is shown only if that aspect enables slotDisplay.
            if (m_gadget.boost != null && m_gadget.boost.criticalAssault != null)
                aspect = m_gadget.boost.criticalAssault.damage.aspect;
            else
                aspect = m_projectile.damage.aspect;

            if (aspect != null && aspect.slotDisplay)
                display.aspect = aspect.iconSprite;
            else
                display.aspect = null;

            // A cooldown takes precedence over a boost: baseCoolDown 3 shows "t3". With no
            // cooldown and a boost of bonus 2 it shows "+2"; otherwise the rate is empty.
            if (m_projectile.baseCoolDown > 0)
                display.rate = "t" + m_projectile.baseCoolDown;
            else if (m_gadget.boost != null)
                display.rate = "+" + m_gadget.boost.bonus;
            else
                display.rate = string.Empty;

            return display;
        }

        string SlotInterface.GetSlotDetail (int level, Attributes attributes)
        {
            var detail = new SlotDetail (m_plunder, m_gadget.boost);
            detail.SetGadget (m_gadget);
            detail.SetAttack (m_projectile, m_gadget.boost);
            detail.SetDamage (m_projectile.damage, attributes, m_gadget.boost);
            detail.SetResistance (m_gadget.boost);
            return detail.text;
        }

        /// <summary>
        /// Slot values are the projectile's damage values for the given attributes and gadget
        /// boost, and level is ignored.
        /// </summary>
        List<SlotValueData> SlotInterface.GetSlotValues (int level, Attributes attributes) => m_projectile.damage.GetDamageValues (attributes, m_gadget.boost);

        string SlotInterface.name => name;
    }
}
