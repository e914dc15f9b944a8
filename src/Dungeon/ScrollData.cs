/*
 * ScrollData is the asset behind a scroll: plunder info, a projectile assault, base uses, a cost
 * factor tied to damage, and an animation override. Scroll reads these values and forwards slot
 * queries here. As a SlotInterface the asset describes a full scroll, so its cost, rate and detail
 * all use base uses, and ScrollList can offer it directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class ScrollData : ScriptableObject, SlotInterface
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Scrolls";

		#pragma warning disable 0649

        [SerializeField]
        private PlunderData m_plunder;
        
        [SerializeField, Header("Projectile")]
        private AssaultData m_projectile;
        
        [SerializeField, Header("Scroll")]
        private int m_baseUses;
        [SerializeField]
        private float m_damageCost;
        
        [SerializeField, Header("Biped")]
		private string m_animation; // Override
        [SerializeField]
        private bool m_showTrail;

		#pragma warning restore 0649

        SlotData.Kind SlotInterface.slot { get { return m_plunder.slot; } }
        string SlotInterface.slotKey { get { return this.GetType().Name + ":" + name; } }
        bool SlotInterface.slotScarce { get { return m_plunder.scarce; } }
        /// <summary>
        /// The cost of a full scroll: base cost plus the refill value of all base uses.
        /// </summary>
        int SlotInterface.slotCost { get { return m_plunder.baseCost + RefillUseCost(m_baseUses); } }
        string SlotInterface.slotDisplayName { get { return m_plunder.GetDisplayName(null); } }

        bool SlotInterface.IsSlotAvailable(int level)
        {
            return true;
        }
        
        SlotDisplay SlotInterface.GetSlotDisplay(int level)
        {
            SlotDisplay display = new SlotDisplay();
            display.icon = m_plunder.uiSprite;
            // Uses the shared UI material from Master rather than an aspect material.
            display.material = Master.instance.uiMaterial;
            display.fill = 1.0f;

            AspectInfo aspect = m_projectile.damage.aspect;
            if (aspect != null && aspect.slotDisplay) {
                display.aspect = aspect.iconSprite;
            }
            else {
                display.aspect = null;
            }

            // Example: 5 base uses shows "#5".
            display.rate = "#" + baseUses;
            return display;
        }

        string SlotInterface.GetSlotDetail(int level, Attributes attributes)
        {
            SlotDetail detail = new SlotDetail(m_plunder, ((SlotInterface)this).slotCost);
            // Current and maximum uses are both base uses, because the asset stands for an unused
            // scroll.
            detail.SetAttack(m_projectile, null, SlotDetail.CoolDown.HIDE, m_baseUses, m_baseUses);
            detail.SetDamage(m_projectile.damage, attributes, null);
            return detail.text;
        }

        List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
        {
            return m_projectile.damage.GetDamageValues(attributes, null);
        }

        public PlunderData plunder { get { return m_plunder; } }
        public AssaultData assault { get { return m_projectile; } }
        public int baseUses { get { return m_baseUses; } }
        public string animation { get { return m_animation; } }
        public bool showTrail { get { return m_showTrail; } }

        /// <summary>
        /// Returns 0 whenever base uses is below 1, whatever count is passed. Otherwise raw damage
        /// times damage cost times uses is rounded by adding 0.5 and truncating. Example: 10 × 0.25
        /// × 3 = 7.5, and 7.5 + 0.5 gives 8.
        /// </summary>
        public int RefillUseCost(int uses)
        {
            if (m_baseUses < 1) {
                return 0;
            }

            return (int)(m_projectile.damage.rawDamage * m_damageCost * uses + 0.5f);
        }

        string SlotInterface.name { get { return this.name; } }
    }
}
