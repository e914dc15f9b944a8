/*
 * Primary wraps a PrimaryData asset as a main-hand weapon that attacks and wears down. Most slot
 * queries forward to the data through m_dataSlot, but the detail text uses the weapon's live
 * condition. As an action it checks that the target can be assaulted and is in range, then
 * computes the roll and damage. UseAction hands the attack to the actor, and AssaultComplete calls
 * DegradeCondition. GetSave stores the variant name and degradation, and Factory rebuilds the
 * weapon from the data and an optional plain PlunderSave.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class Primary : Gadget, AssaultInterface, ActionInterface, SlotInterface
    {
        /// <summary>
        /// Null until SetupFactory runs.
        /// </summary>
        private static PlunderResource<Primary, PrimaryData> s_resources;

        private PrimaryData m_data;
        /// <summary>
        /// The same object as m_data, viewed as SlotInterface. PrimaryData implements those members
        /// explicitly, so they can only be reached through this interface reference. Both fields
        /// are set in InitializePrimary before any other use.
        /// </summary>
        private SlotInterface m_dataSlot;

        private Primary() { }

        SlotData.Kind SlotInterface.slot { get { return m_dataSlot.slot; } }
        string SlotInterface.slotKey { get { return m_dataSlot.slotKey; } }
        bool SlotInterface.slotScarce { get { return m_dataSlot.slotScarce; } }
        int SlotInterface.slotCost { get { return m_dataSlot.slotCost; } }
        string SlotInterface.slotDisplayName { get { return m_dataSlot.slotDisplayName; } }

        bool SlotInterface.IsSlotAvailable(int level)
        {
            return m_dataSlot.IsSlotAvailable(level);
        }

        SlotDisplay SlotInterface.GetSlotDisplay(int level)
        {
            return m_dataSlot.GetSlotDisplay(level);
        }

        /// <summary>
        /// Unlike PrimaryData's version, which passes a fixed 100, this passes the weapon's current
        /// condition to SetGadget.
        /// </summary>
        string SlotInterface.GetSlotDetail(int level, Attributes attributes)
        {
            SlotDetail detail = new SlotDetail(m_data.plunder, m_data.gadget.boost);
            detail.SetGadget(m_data.gadget, null, condition);
            detail.SetAttack(m_data.assault, m_data.gadget.boost, SlotDetail.CoolDown.SHOW, 0, 0);
            detail.SetDamage(m_data.assault.damage, attributes, m_data.gadget.boost);
            detail.SetResistance(m_data.gadget.boost);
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

        /// <summary>
        /// Both out values are always assigned; on failure they are default-constructed and the
        /// result is false. Range is measured from the actor's map position to the target's, so
        /// actor must not be null.
        /// </summary>
        bool ActionInterface.ActionAvailable(Character actor, Attributes actorStats, Piece target, Attributes targetStats, out AssaultRollData rollData, out AssaultDamageData damageData)
        {
            if (target != null && target.assaultable) {
                float distance = actor.mapPosition.DistanceTo(target.mapPosition);
                
                if (m_data.assault.AssaultInRange(target, distance)) {
                    rollData = m_data.assault.CalculateAttack(this, actor.level, actorStats, targetStats);
                    damageData = m_data.assault.damage.CalculateDamage(actorStats, m_data.gadget.boost, null, targetStats);
                    return true;
                }
            }

            rollData = new AssaultRollData();
            damageData = new AssaultDamageData();
            return false;
        }

        /// <summary>
        /// Range is not checked again here, only the target. An invalid target logs an error and
        /// returns false without acting.
        /// </summary>
        bool ActionInterface.UseAction(Character actor, Piece target)
        {
            if (target == null || !target.assaultable) {
                Debug.LogError("Primary target invalid: " + name);
            }
            else {
                actor.HandleAssaultAction(target, this);
                return true;
            }
            
            return false;
        }

        BoostData AssaultInterface.boostData { get { return m_data.gadget.boost; } }

        /// <summary>
        /// Primary weapons provide no skill boost at any level.
        /// </summary>
        AssaultSkill AssaultInterface.GetSkillBoost(int level)
        {
            return null;
        }

        AssaultData AssaultInterface.GetAssaultData(int level)
        {
            return m_data.assault;
        }

        /// <summary>
        /// Returns true only when the data has a non-empty animation override. Otherwise it gives
        /// an empty string, no trail, and false.
        /// </summary>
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
        /// Each completed assault wears the weapon down by one degrade step.
        /// </summary>
        void AssaultInterface.AssaultComplete()
        {
            DegradeCondition();
        }

        public BipedWeapon bipedSprites { get { return m_data.sprites; } }

        public static void SetupFactory()
        {
            s_resources = new PlunderResource<Primary, PrimaryData>(Factory, PrimaryData.RESOURCE_FOLDER);
            AddFactory(typeof(Primary), typeof(PrimaryData), s_resources);
        }

        /// <summary>
        /// Returns null after logging on null data, on data that is not exactly PrimaryData, or on
        /// a save whose type is a PlunderSave subclass. A null save means a new weapon.
        /// </summary>
        private static Primary Factory(ScriptableObject data, PlunderSave save)
        {
            Primary plunder = null;
            if (data == null) {
                Debug.LogError("Primary data missing");
            }
            else if (data.GetType() != typeof(PrimaryData)) {
                Debug.LogError("Primary data mismatch: " + data.GetType().Name);
            }
            else if (save != null && save.GetType() != typeof(PlunderSave)) {
                Debug.LogError("Primary save mismatch: " + save.GetType().Name);
            }
            else {
                plunder = new Primary();
                plunder.InitializePrimary(data as PrimaryData, save);
            }

            return plunder;
        }

        /// <summary>
        /// The gadget is initialized first, then the data is stored. A cooldown above zero is only
        /// logged; the weapon is still kept.
        /// </summary>
        private void InitializePrimary(PrimaryData data, PlunderSave save)
        {
            InitializeGadget(data.name, data.plunder, data.gadget, save);
            
            m_data = data;
            m_dataSlot = m_data;

            if (m_data.assault.baseCoolDown > 0) {
                Debug.LogError("Primary weapon has cool down: " + m_data.name);
            }
        }

        /// <summary>
        /// Records the type name, the data asset's name as variant, and the current degradation;
        /// uses are not stored for weapons.
        /// </summary>
        public override PlunderSave GetSave()
        {
            PlunderSave save = new PlunderSave();
            save.type = GetType().Name;
            save.variant = m_data.name;
            save.degrade = degradation;
            return save;
        }

        public override SlotInterface slotInterface { get { return this; } }
        public override AssaultInterface assault { get { return this; } }
        /// <summary>
        /// The full gadget cost is the data's boost-adjusted slot cost, reached through the
        /// forwarding above.
        /// </summary>
        protected override int fullGadgetCost { get { return ((SlotInterface)this).slotCost; } }

        /// <summary>
        /// The three interfaces' name members all forward to the one plunder name.
        /// </summary>
        string SlotInterface.name { get { return this.name; } }
        string ActionInterface.name { get { return this.name; } }
        string AssaultInterface.name { get { return this.name; } }
    }
}
