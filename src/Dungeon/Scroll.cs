/*
 * Scroll wraps a ScrollData asset as a consumable ranged attack with a count of remaining uses.
 * m_uses comes from the save or the data's base uses, drops by one on each UseAction, and can be
 * raised by UpgradeCondition from a duplicate scroll. That count decides whether an action is
 * available, whether the item is unusable, its cost, and its display rate. Scrolls have no boost
 * and do not wear, so AssaultComplete does nothing and the save stores uses instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class Scroll : Plunder, AssaultInterface, ActionInterface, SlotInterface
    {
        /// <summary>
        /// Null until SetupFactory runs.
        /// </summary>
        private static PlunderResource<Scroll, ScrollData> s_resources;

        private ScrollData m_data;
        /// <summary>
        /// The same object as m_data, typed as SlotInterface so the data's explicit implementations
        /// can be called; both are set in InitializeScroll.
        /// </summary>
        private SlotInterface m_dataSlot;

        /// <summary>
        /// UseAction never takes this below zero, but a loaded save sets it as stored.
        /// </summary>
        private int m_uses;

        private Scroll() { }

        SlotData.Kind SlotInterface.slot { get { return m_dataSlot.slot; } }
        string SlotInterface.slotKey { get { return m_dataSlot.slotKey; } }
        bool SlotInterface.slotScarce { get { return m_dataSlot.slotScarce; } }
        /// <summary>
        /// Base cost plus the refill value of the remaining uses. Example: base cost 10, raw damage
        /// 10, damage cost 0.25 and 3 uses gives 10 + 8 = 18.
        /// </summary>
        int SlotInterface.slotCost { get { return m_data.plunder.baseCost + m_data.RefillUseCost(m_uses); } }
        string SlotInterface.slotDisplayName { get { return m_dataSlot.slotDisplayName; } }

        bool SlotInterface.IsSlotAvailable(int level)
        {
            return m_dataSlot.IsSlotAvailable(level);
        }

        SlotDisplay SlotInterface.GetSlotDisplay(int level)
        {
            // The data builds a new display on each call, so replacing the rate with the remaining
            // uses, such as "#3", changes nothing shared.
            SlotDisplay display = m_dataSlot.GetSlotDisplay(level);
            display.rate = "#" + m_uses;
            return display;
        }

        string SlotInterface.GetSlotDetail(int level, Attributes attributes)
        {
            // Detail is built from the current cost and shows remaining uses against base uses,
            // with the cooldown hidden and no boost.
            SlotDetail detail = new SlotDetail(m_data.plunder, ((SlotInterface)this).slotCost);
            detail.SetAttack(m_data.assault, null, SlotDetail.CoolDown.HIDE, m_uses, m_data.baseUses);
            detail.SetDamage(m_data.assault.damage, attributes, null);
            return detail.text;
        }
        
        List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
        {
            return m_dataSlot.GetSlotValues(level, attributes);
        }

        bool ActionInterface.selfAction { get { return false; } }

        SlotDisplay ActionInterface.GetActionDisplay(int level)
        {
            return ((SlotInterface)this).GetSlotDisplay(level);
        }

        bool ActionInterface.ActionAvailable(Character actor, Attributes actorStats, Piece target, Attributes targetStats, out AssaultRollData rollData, out AssaultDamageData damageData)
        {
            // Needs at least one use left, as well as a target that can be assaulted and is in
            // range. Damage is computed without a boost.
            if (target != null && target.assaultable && m_uses > 0) {
                float distance = actor.mapPosition.DistanceTo(target.mapPosition);

                if (m_data.assault.AssaultInRange(target, distance)) {
                    rollData = m_data.assault.CalculateAttack(this, actor.level, actorStats, targetStats);
                    damageData = m_data.assault.damage.CalculateDamage(actorStats, null, null, targetStats);
                    return true;
                }
            }

            // Failure always assigns default out values.
            rollData = new AssaultRollData();
            damageData = new AssaultDamageData();
            return false;
        }

        /// <summary>
        /// Logs and returns false for an invalid target or an empty scroll. Otherwise the use is
        /// spent before the attack is handed to the actor.
        /// </summary>
        bool ActionInterface.UseAction(Character actor, Piece target)
        {
            if (target == null || !target.assaultable) {
                Debug.LogError("Scroll target invalid: " + name);
            }
            else if (m_uses < 1) {
                Debug.LogError("Scroll has no uses left: " + name);
            }
            else {
                --m_uses;
                actor.HandleAssaultAction(target, this);
                return true;
            }

            return false;
        }

        BoostData AssaultInterface.boostData { get { return null; } }

        AssaultSkill AssaultInterface.GetSkillBoost(int level)
        {
            return null;
        }

        AssaultData AssaultInterface.GetAssaultData(int level)
        {
            return m_data.assault;
        }

        bool AssaultInterface.GetAnimation(out string animation, out bool showTrail)
        {
            if (!string.IsNullOrEmpty(m_data.animation)) {
                animation = m_data.animation;
                showTrail = m_data.showTrail;
                return true;
            }

            animation = string.Empty;
            showTrail = false;
            return false;
        }

        /// <summary>
        /// Nothing to do; the use was already spent in UseAction.
        /// </summary>
        void AssaultInterface.AssaultComplete()
        {
        }

        public int uses { get { return m_uses; } }
        
        public static void SetupFactory()
        {
            s_resources = new PlunderResource<Scroll, ScrollData>(Factory, ScrollData.RESOURCE_FOLDER);
            AddFactory(typeof(Scroll), typeof(ScrollData), s_resources);
        }

        /// <summary>
        /// Returns null after logging on null data, on data that is not exactly ScrollData, or on a
        /// PlunderSave subclass. A null save gives a full scroll.
        /// </summary>
        private static Scroll Factory(ScriptableObject data, PlunderSave save)
        {
            Scroll plunder = null;
            if (data == null) {
                Debug.LogError("Scroll data missing");
            }
            else if (data.GetType() != typeof(ScrollData)) {
                Debug.LogError("Scroll data mismatch: " + data.GetType().Name);
            }
            else if (save != null && save.GetType() != typeof(PlunderSave)) {
                Debug.LogError("Scroll save mismatch: " + save.GetType().Name);
            }
            else {
                plunder = new Scroll();
                plunder.InitializeScroll(data as ScrollData, save);
            }

            return plunder;
        }

        private void InitializeScroll(ScrollData data, PlunderSave save)
        {
            InitializePlunder(data.name, data.plunder);

            m_data = data;
            m_dataSlot = m_data;

            // A saved scroll keeps its stored count; a new one starts at the data's base uses.
            if (save != null) {
                m_uses = save.uses;
            }
            else {
                m_uses = m_data.baseUses;
            }
        }

        /// <summary>
        /// Stores the type name, the variant asset name and the remaining uses; there is no
        /// degradation to store.
        /// </summary>
        public override PlunderSave GetSave()
        {
            PlunderSave save = new PlunderSave();
            save.type = GetType().Name;
            save.variant = m_data.name;
            save.uses = m_uses;
            return save;
        }

        public override SlotInterface slotInterface { get { return this; } }
        /// <summary>
        /// A scroll with no uses left reports itself unusable.
        /// </summary>
        public override bool unusable { get { return m_uses < 1; } }

        public override void AccumulateTraits(Attributes traits)
        {
        }

        /// <summary>
        /// Only an exact duplicate scroll is accepted; anything else logs an error and returns
        /// false. The higher use count is kept, and true is returned only if it rose. Example: 1
        /// use against a duplicate with 4 becomes 4 and returns true, while 4 against 1 stays 4 and
        /// returns false.
        /// </summary>
        public override bool UpgradeCondition(Plunder plunder)
        {
            if (plunder is Scroll && IsExactDuplicate(plunder)) {
                Scroll scroll = plunder as Scroll;

                if (scroll.m_uses > m_uses) {
                    m_uses = scroll.m_uses;
                    return true;
                }
            }
            else {
                Debug.LogError("Scroll upgrade mismatch: " + plunder.name);
            }

            return false;
        }

        /// <summary>
        /// All three interfaces' name members forward to the one plunder name.
        /// </summary>
        string SlotInterface.name { get { return this.name; } }
        string ActionInterface.name { get { return this.name; } }
        string AssaultInterface.name { get { return this.name; } }
    }
}
