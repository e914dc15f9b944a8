/*
 * A slot-equippable attack skill the player uses against another assaultable piece. It is built by
 * a registered factory from SkillAssaultData and acts as its own AssaultInterface when handed to
 * the actor's HandleAssaultAction. GetAssaultData returns null when the unlock level found is
 * above the given level, and availability and use are gated on that. A cooldown set on use is
 * counted down once per turn by ProcessTurn and shown as the slot fill.
 */
using System.Collections.Generic;
using QuareVia;
using UnityEngine;

namespace Dungeon
{
    public class SkillAssault : Plunder, AssaultInterface, ActionInterface, SlotInterface
    {
        private static PlunderResource<SkillAssault, SkillAssaultData> s_resources;
        private SkillAssaultData m_data;
        /// <summary>
        /// Turns left before the skill can be used again; zero means ready.
        /// </summary>
        private int m_coolDown;

        private SkillAssault()
        {
        }

        SlotData.Kind SlotInterface.slot
        {
            get
            {
                return m_data.plunder.slot;
            }
        }

        string SlotInterface.slotKey
        {
            get
            {
                return null;
            }
        }

        bool SlotInterface.slotScarce
        {
            get
            {
                return false;
            }
        }

        int SlotInterface.slotCost
        {
            get
            {
                return m_data.plunder.baseCost;
            }
        }

        string SlotInterface.slotDisplayName
        {
            get
            {
                return m_data.plunder.GetDisplayName(null);
            }
        }

        /// <summary>
        /// Available only when the unlock level found for this level is not above it.
        /// </summary>
        bool SlotInterface.IsSlotAvailable(int level)
        {
            return (this as AssaultInterface).GetAssaultData(level) != null;
        }

        /// <summary>
        /// Reads the data straight from GetAssault, without the unlock-level gate, so the icon and
        /// cooldown show even while the skill is locked.
        /// </summary>
        SlotDisplay SlotInterface.GetSlotDisplay(int level)
        {
            int skillLevel;
            AssaultData data = m_data.GetAssault(level, out skillLevel);
            SlotDisplay display = new SlotDisplay();
            display.icon = m_data.plunder.uiSprite;
            display.material = Master.instance.uiMaterial;
            
            AspectInfo aspect = data.damage.aspect;
            if ((aspect != null) && (aspect.slotDisplay))
            {
                display.aspect = aspect.iconSprite;
            }
            else
            {
                display.aspect = null;
            }
        
            if (data.baseCoolDown > 0)
            {
                display.fill = data.GetCooldDownFill(m_coolDown);
                display.rate = "t" + data.baseCoolDown;
            }
            else
            {
                display.fill = 1.0f;
                display.rate = string.Empty;
            }

            return display;
        }

        string SlotInterface.GetSlotDetail(int level, Attributes attributes)
        {
            int skillLevel;
            AssaultData data = m_data.GetAssault(level, out skillLevel);
            SlotDetail detail = new SlotDetail(m_data.plunder, level, skillLevel, data.baseCoolDown, false, m_data.description);
            if (data != null)
            {
                detail.SetAttack(data, null, SlotDetail.CoolDown.SHOW);
                detail.SetDamage(data.damage, attributes, (this as AssaultInterface).boostData);
            }
            return detail.text;
        }
        
        /// <summary>
        /// Damage values come from the data's damage with the given attributes and no boost; an
        /// empty list is returned when there is no data.
        /// </summary>
        List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
        {
            int skillLevel;
            AssaultData data = m_data.GetAssault(level, out skillLevel);
            if (data != null)
            {
                return data.damage.GetDamageValues(attributes, null);
            }
            return new List<SlotValueData>();
        }
        
        /// <summary>
        /// False because this skill acts on a separate target.
        /// </summary>
        bool ActionInterface.selfAction
        {
            get
            {
                return false;
            }
        }

        SlotDisplay ActionInterface.GetActionDisplay(int level)
        {
            return (this as SlotInterface).GetSlotDisplay(level);
        }

        /// <summary>
        /// Checks, in order, that the actor is a player, that the target is assaultable, that the
        /// skill is unlocked with no cooldown, and that the target is in range. Only then are the
        /// roll and damage computed and true returned; otherwise empty results come back with
        /// false.
        /// </summary>
        bool ActionInterface.ActionAvailable(Character actor, Attributes actorStats, Piece target, Attributes targetStats, out AssaultRollData rollData, out AssaultDamageData damageData)
        {
            if (!(actor is Player))
            {
                Debug.LogError("Skill assault actor not player: " + actor.name);
            }
            else if ((target != null) && (target.assaultable))
            {
                AssaultData data = (this as AssaultInterface).GetAssaultData(actor.level);
                if ((data != null) && (m_coolDown < 1))
                {
                    float distance = actor.mapPosition.DistanceTo(target.mapPosition);
                    if (data.AssaultInRange(target, distance))
                    {
                        rollData = data.CalculateAttack(this, actor.level, actorStats, targetStats);
                        damageData = data.damage.CalculateDamage(actorStats, null, null, targetStats);
                        return true;
                    }
                }
            }
            
            rollData = new AssaultRollData();
            damageData = new AssaultDamageData();
            return false;
        }

        /// <summary>
        /// Repeats the actor, target, unlock and cooldown checks but not the range check. The
        /// cooldown is set before the assault is handed to the actor. Each logged error returns
        /// false.
        /// </summary>
        bool ActionInterface.UseAction(Character actor, Piece target)
        {
            if (!(actor is Player))
            {
                Debug.LogError("Skill assault actor not player: " + actor.name);
            }
            else if ((target == null) || (!target.assaultable))
            {
                Debug.LogError("Skill assault target invalid: " + name);
            }
            else
            {
                AssaultData data = (this as AssaultInterface).GetAssaultData(actor.level);
                if (data == null)
                {
                    Debug.LogError("Skill assault player level too low: " + name);
                }
                else if (m_coolDown > 0)
                {
                    Debug.LogError("Skill assault cooling down: " + name);
                }
                else
                {
                    m_coolDown = data.StartCoolDown();
                    actor.HandleAssaultAction(target, this);
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// This skill carries no boost or skill boost.
        /// </summary>
        BoostData AssaultInterface.boostData
        {
            get
            {
                return null;
            }
        }

        AssaultSkill AssaultInterface.GetSkillBoost(int level)
        {
            return null;
        }

        /// <summary>
        /// Example: an unlock level of 5 returned for level 3 gives null.
        /// </summary>
        AssaultData AssaultInterface.GetAssaultData(int level)
        {
            int skillLevel;
            AssaultData data = m_data.GetAssault(level, out skillLevel);
            return (skillLevel <= level) ? data : null;
        }

        /// <summary>
        /// Uses the data's animation and trail flag when an animation name is set; otherwise it
        /// returns false with an empty name and no trail.
        /// </summary>
        bool AssaultInterface.GetAnimation(out string animation, out bool showTrail)
        {
            if (!string.IsNullOrEmpty(m_data.animation))
            {
                animation = m_data.animation;
                showTrail = m_data.showTrail;
                return true;
            }
            animation = string.Empty;
            showTrail = false;
            return false;
        }

        /// <summary>
        /// Nothing to do when the assault finishes.
        /// </summary>
        void AssaultInterface.AssaultComplete()
        {
        }
    
        /// <summary>
        /// Must run before Plunder can build this type from SkillAssaultData.
        /// </summary>
        public static void SetupFactory()
        {
            s_resources = new PlunderResource<SkillAssault, SkillAssaultData>(Factory, SkillAssaultData.RESOURCE_FOLDER);
            Plunder.AddFactory(typeof(SkillAssault), typeof(SkillAssaultData), s_resources);
        }

        /// <summary>
        /// Type checks are exact, so subclasses of the data or save types are rejected. Any failure
        /// logs and returns null.
        /// </summary>
        private static SkillAssault Factory(ScriptableObject data, PlunderSave save)
        {
            SkillAssault plunder = null;
            if (data == null)
            {
                Debug.LogError("Skill assault data missing");
            }
            else if (data.GetType() != typeof(SkillAssaultData))
            {
                Debug.LogError("Skill assault data mismatch: " + data.GetType().Name);
            }
            else if ( (save != null) && (save.GetType() != typeof(PlunderSave)))
            {
                Debug.LogError("Skill assault save mismatch: " + save.GetType().Name);
            }
            else
            {
                plunder = new SkillAssault();
                plunder.InitializeSkillAssault(data as SkillAssaultData);
            }
            return plunder;
        }
        
        private void InitializeSkillAssault(SkillAssaultData data)
        {
            InitializePlunder(data.name, data.plunder);
            m_data = data;
            m_coolDown = 0;
        }

        /// <summary>
        /// Saves only the type and data name; the cooldown is not stored.
        /// </summary>
        public override PlunderSave GetSave()
        {
            PlunderSave save = new PlunderSave();
            save.type = GetType().Name;
            save.variant = m_data.name;
            return save;
        }

        public override SlotInterface slotInterface
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns true on each turn it counts down and false once the skill is ready.
        /// </summary>
        public override bool ProcessTurn()
        {
            if (m_coolDown > 0)
            {
                m_coolDown--;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Contributes no passive traits.
        /// </summary>
        public override void AccumulateTraits(Attributes traits)
        {
        }

        string SlotInterface.name
        {
        	get
        	{
        		return name;
        	}
        }
        
        string ActionInterface.name
        {
        	get
        	{
        		return name;
        	}
        }
        
        string AssaultInterface.name
        {
        	get
        	{
        		return name;
        	}
        }
    }
}
