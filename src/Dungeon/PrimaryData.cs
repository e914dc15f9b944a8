/*
 * PrimaryData is the asset behind a primary weapon: plunder info, gadget data with an optional
 * boost, the assault, biped sprites and an animation override. It implements SlotInterface itself,
 * so PrimaryList can offer an unowned weapon directly, and Primary forwards most slot queries to
 * it. Its values describe a weapon at full condition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class PrimaryData : ScriptableObject, SlotInterface
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Primaries";

		#pragma warning disable 0649

        [SerializeField]
        private PlunderData m_plunder;
        [SerializeField]
        private GadgetData m_gadget;
        
        [SerializeField, Header("Assault")]
        private AssaultData m_assault;

        [SerializeField, Header("Biped")]
        private BipedWeapon m_sprites;
        /// <summary>
        /// Empty means no override; Primary.GetAnimation then returns false.
        /// </summary>
        [SerializeField]
        private string m_animation; // Override
        /// <summary>
        /// Shown by default when an override animation is used.
        /// </summary>
        [SerializeField]
        private bool m_showTrail = true;

		#pragma warning restore 0649

        SlotData.Kind SlotInterface.slot { get { return m_plunder.slot; } }
        /// <summary>
        /// Example: an asset named Sword gives the key "PrimaryData:Sword".
        /// </summary>
        string SlotInterface.slotKey { get { return this.GetType().Name + ":" + name; } }
        bool SlotInterface.slotScarce { get { return m_plunder.scarce; } }
        /// <summary>
        /// The base plunder cost adjusted by the gadget's boost.
        /// </summary>
        int SlotInterface.slotCost { get { return m_plunder.GetBoostCost(m_gadget.boost); } }
        string SlotInterface.slotDisplayName { get { return m_plunder.GetDisplayName(m_gadget.boost); } }

        bool SlotInterface.IsSlotAvailable(int level)
        {
            return true;
        }
        
        SlotDisplay SlotInterface.GetSlotDisplay(int level)
        {
            SlotDisplay display = new SlotDisplay();
            display.icon = m_plunder.uiSprite;
            display.material = m_gadget.aspectData.aspectAnim.uiMaterial;
            display.fill = 1.0f;

            // A boost with a critical assault supplies the aspect; otherwise the weapon's own
            // damage aspect is used. Either way the badge is shown only when that aspect has
            // slotDisplay set.
            AspectInfo aspect = null;
            if (m_gadget.boost != null && m_gadget.boost.criticalAssault != null) {
                aspect = m_gadget.boost.criticalAssault.damage.aspect;
            }
            else {
                aspect = m_assault.damage.aspect;
            }
            
            if (aspect != null && aspect.slotDisplay) {
                display.aspect = aspect.iconSprite;
            }
            else {
                display.aspect = null;
            }
            
            // Example: a boost with bonus 2 shows "+2"; without a boost the rate is empty.
            display.rate = (m_gadget.boost != null ? "+" + m_gadget.boost.bonus : string.Empty);
            return display;
        }

        string SlotInterface.GetSlotDetail(int level, Attributes attributes)
        {
            SlotDetail detail = new SlotDetail(m_plunder, m_gadget.boost);
            // A fixed condition of 100, since an asset has no wear of its own.
            detail.SetGadget(m_gadget, null, 100);
            detail.SetAttack(m_assault, m_gadget.boost, SlotDetail.CoolDown.SHOW, 0, 0);
            detail.SetDamage(m_assault.damage, attributes, m_gadget.boost);
            detail.SetResistance(m_gadget.boost);
            return detail.text;
        }

        List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
        {
            // The values come from the assault damage combined with the boost, which may be null.
            return m_assault.damage.GetDamageValues(attributes, m_gadget.boost);
        }

        public PlunderData plunder { get { return m_plunder; } }
        public GadgetData gadget { get { return m_gadget; } }
        public AssaultData assault { get { return m_assault; } }
        public BipedWeapon sprites { get { return m_sprites; } }
        public string animation { get { return m_animation; } }
        public bool showTrail { get { return m_showTrail; } }

        string SlotInterface.name { get { return this.name; } }
    }
}
