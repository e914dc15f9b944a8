/*
 * A slot-equippable skill that, when used, applies a level-gated aspect to the player who uses it
 * rather than attacking a target. SetupFactory registers a factory that builds it from
 * SkillAspectData, and the aspect and its unlock level are looked up from the actor's level on
 * each call. UseAction starts a cooldown, and ProcessTurn counts it down by one each turn.
 * ActionAvailable and the slot display read that counter. Only the data name is saved, so the
 * cooldown is zero after loading.
 */
using System.Collections.Generic;
using QuareVia;
using UnityEngine;

namespace Dungeon
{
    public class SkillAspect : Plunder, ActionInterface, SlotInterface
    {
        /// <summary>
        /// Resource loader shared by all instances; set by SetupFactory.
        /// </summary>
        private static PlunderResource<SkillAspect, SkillAspectData> s_resources;
        private SkillAspectData m_data;
        /// <summary>
        /// Turns left before the skill can be used again; zero means ready.
        /// </summary>
        private int m_coolDown;

        private SkillAspect()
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
        /// GetAspect falls back to the lowest-level entry when none is unlocked, so the level
        /// comparison is needed. Example: entries at 3 and 6 and level 2 return the level-3 aspect,
        /// and 2 &gt;= 3 is false.
        /// </summary>
        bool SlotInterface.IsSlotAvailable(int level)
        {
            int skillLevel;
            AspectInfo aspect = m_data.GetAspect(level, out skillLevel);
            return (aspect != null) && (level >= skillLevel);
        }

        /// <summary>
        /// The fill comes from GetCooldDownFill of the remaining and base cooldown; the rate text
        /// is "t" followed by the base cooldown. With no cooldown the fill is full and the text is
        /// empty.
        /// </summary>
        SlotDisplay SlotInterface.GetSlotDisplay(int level)
        {
            SlotDisplay display = new SlotDisplay();
            display.icon = m_data.plunder.uiSprite;
            display.material = Master.instance.uiMaterial;
            
            int skillLevel;
            AspectInfo aspect = m_data.GetAspect(level, out skillLevel);
            if ((aspect != null) && (aspect.slotDisplay))
            {
                display.aspect = aspect.iconSprite;
            }
            else
            {
                display.aspect = null;
            }
        
            if (m_data.baseCoolDown > 0)
            {
                display.fill = AssaultData.GetCooldDownFill(m_coolDown, m_data.baseCoolDown);
                display.rate = "t" + m_data.baseCoolDown;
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
            AspectInfo aspect = m_data.GetAspect(level, out skillLevel);
            // The SlotDetail receives the unlock level found for this level, even when that level
            // is locked.
            SlotDetail detail = new SlotDetail(m_data.plunder, level, skillLevel, m_data.baseCoolDown, true, m_data.description);
            if (aspect != null)
            {
                detail.SetOngoing("Defense", aspect);
            }
            return detail.text;
        }
        
        /// <summary>
        /// This skill has no numeric values to list.
        /// </summary>
        List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
        {
            return new List<SlotValueData>();
        }
        
        /// <summary>
        /// True because the aspect is applied to the actor itself.
        /// </summary>
        bool ActionInterface.selfAction
        {
            get
            {
                return true;
            }
        }

        SlotDisplay ActionInterface.GetActionDisplay(int level)
        {
            return (this as SlotInterface).GetSlotDisplay(level);
        }

        /// <summary>
        /// The target and stats are not used. The roll and damage outputs are always empty, and
        /// availability needs an aspect, an unlocked level and no cooldown left.
        /// </summary>
        bool ActionInterface.ActionAvailable(Character actor, Attributes actorStats, Piece target, Attributes targetStats, out AssaultRollData rollData, out AssaultDamageData damageData)
        {
            int skillLevel;
            AspectInfo aspect = m_data.GetAspect(actor.level, out skillLevel);
            rollData = new AssaultRollData();
            damageData = new AssaultDamageData();
            return (aspect != null) && (actor.level >= skillLevel) && (m_coolDown < 1);
        }

        /// <summary>
        /// The cooldown is set before the aspect action is handed to the actor. Each logged error
        /// path returns false.
        /// </summary>
        bool ActionInterface.UseAction(Character actor, Piece target)
        {
            if (!(actor is Player))
            {
                Debug.LogError("Skill aspect actor not player: " + actor.name);
            }
            else if (m_coolDown > 0)
            {
                Debug.LogError("Skill aspect cooling down: " + name);
            }
            else
            {
                int skillLevel;
                AspectInfo aspect = m_data.GetAspect(actor.level, out skillLevel);
                if (aspect != null)
                {
                    m_coolDown = AssaultData.StartCoolDown(m_data.baseCoolDown);
                    actor.HandleAspectAction(aspect, m_data.animation, m_data.showTrail, m_data.audio);
                    return true;
                }   
            }
            
            return false;
        }

        /// <summary>
        /// Must run before Plunder can build this type from SkillAspectData.
        /// </summary>
        public static void SetupFactory()
        {
            s_resources = new PlunderResource<SkillAspect, SkillAspectData>(Factory, SkillAspectData.RESOURCE_FOLDER);
            Plunder.AddFactory(typeof(SkillAspect), typeof(SkillAspectData), s_resources);
        }

        /// <summary>
        /// Type checks are exact, so subclasses of the data or save types are rejected. Any failure
        /// logs and returns null.
        /// </summary>
        private static SkillAspect Factory(ScriptableObject data, PlunderSave save)
        {
            SkillAspect plunder = null;
            if (data == null)
            {
                Debug.LogError("Skill aspect data missing");
            }
            else if (data.GetType() != typeof(SkillAspectData))
            {
                Debug.LogError("Skill aspect data mismatch: " + data.GetType().Name);
            }
            else if ( (save != null) && (save.GetType() != typeof(PlunderSave)))
            {
                Debug.LogError("Skill aspect save mismatch: " + save.GetType().Name);
            }
            else
            {
                plunder = new SkillAspect();
                plunder.InitializeSkillEffect(data as SkillAspectData);
            }
            return plunder;
        }
        
        private void InitializeSkillEffect(SkillAspectData data)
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
        /// Returns true on each turn it counts down. Example: a cooldown of 3 returns true three
        /// times, then false.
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
    }
}
