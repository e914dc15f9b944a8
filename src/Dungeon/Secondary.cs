/*
 * Wraps a SecondaryData asset as an off-hand plunder that can be used as a ranged assault action
 * with a per-use cooldown. SetupFactory registers Factory with Plunder for the
 * Secondary/SecondaryData pair, and Factory checks its inputs and runs InitializeSecondary, which
 * passes shared off-hand state to InitializeOffHand. Slot queries mostly forward to the asset,
 * except that the display fill follows the current cooldown and the detail text includes this
 * instance's condition. ActionAvailable tests a target and computes rolls, UseAction starts the
 * cooldown and hands off to the actor, ProcessTurn counts the cooldown down, and AssaultComplete
 * degrades condition.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    //
    // An off-hand Secondary Attack script
    //

    public class Secondary : OffHand, AssaultInterface, ActionInterface, SlotInterface
    {
        /// <summary>
        /// Shared by all instances and assigned in SetupFactory.
        /// </summary>
        private static PlunderResource<Secondary, SecondaryData> s_resources;

        private SecondaryData   m_data;
        /// <summary>
        /// The same object as m_data, held as SlotInterface because SecondaryData implements those
        /// members explicitly, and explicit members can only be reached through an interface-typed
        /// reference.
        /// </summary>
        private SlotInterface   m_dataSlot;
        /// <summary>
        /// Turns left before the secondary can be used again, where 0 means ready. UseAction sets
        /// it, ProcessTurn lowers it, and creation resets it to 0, so a restored instance starts
        /// ready.
        /// </summary>
        private int             m_coolDown;

        /// <summary>
        /// Private, so instances come only from Factory.
        /// </summary>
        private Secondary()
        { }

        //
        // Set up the unity object factory
        //

        public static void SetupFactory ()
        {
            s_resources = new PlunderResource<Secondary,SecondaryData> (Factory, SecondaryData.RESOURCE_FOLDER);
            Plunder.AddFactory (typeof (Secondary), typeof (SecondaryData), s_resources);
        }

        //
        // Factory - called by InterfaceFactory to create an instance from data
        //

        private static Secondary Factory (ScriptableObject data, PlunderSave save)
        {
            Secondary newClass = null;

            // The type checks are exact, so a subclass of SecondaryData or PlunderSave is
            // rejected. On any failure an error is logged and null is returned.
            if (data == null)
                Debug.LogError ("Secondary data missing");
            else if (data.GetType() != typeof (SecondaryData))
                Debug.LogError ("Secondary data mismatch: " + data.GetType().Name);
            else if (save != null && save.GetType() != typeof (PlunderSave))
                Debug.LogError ("Secondary save mismatch: " + save.GetType().Name);
            else
            {
                newClass = new Secondary();
                newClass.InitializeSecondary (data as SecondaryData, save);
            }

            return newClass;
        }

        //
        // Initialize the Secondary
        //

        private void InitializeSecondary (SecondaryData data,
                                          PlunderSave save)
        {
            InitializeOffHand (data.name, data.plunder, data.gadget, save);

            m_data = data;
            m_dataSlot = m_data;

            m_coolDown = 0;
        }

        //
        // Get save data that will allow creation at a later time
        //

        public override PlunderSave GetSave ()
        {
            // Cooldown is not saved. The variant is the data asset's name and degrade carries the
            // current degradation.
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
        // Process a turn, used for cool down.
        //

        public override bool ProcessTurn ()
        {
            // Uses up one cooldown tick and returns true only on a turn where one was left. With a
            // cooldown of 2 the calls return true, true, then false.
            if (m_coolDown > 0)
            {
                m_coolDown --;
                return true;
            }

            return false;
        }

        //
        // AssaultInterface - interface to perform assaults
        //

        public override AssaultInterface assault => this;

        //
        // How much it costs
        //

        protected override int fullGadgetCost => m_dataSlot.slotCost;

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

        SlotDisplay SlotInterface.GetSlotDisplay (int level)
        {
            var display = m_dataSlot.GetSlotDisplay (level);
            // The asset always reports full fill, so the instance replaces it with the assault's
            // fill for the remaining cooldown.
            display.fill = m_data.assault.GetCooldDownFill (m_coolDown);
            return display;
        }

        string SlotInterface.GetSlotDetail (int level, Attributes attributes)
        {
            // Follows the same steps as SecondaryData's detail, but SetGadget also receives this
            // instance's condition, with null for base traits.
            var detail = new SlotDetail (m_data.plunder, m_data.gadget.boost);
            detail.SetGadget (m_data.gadget, null, condition);
            detail.SetAttack (m_data.assault, m_data.gadget.boost);
            detail.SetDamage (m_data.assault.damage, attributes, m_data.gadget.boost);
            detail.SetResistance (m_data.gadget.boost);
            return detail.text;
        }

        List<SlotValueData> SlotInterface.GetSlotValues (int level, Attributes attributes) => m_dataSlot.GetSlotValues (level, attributes);

        //
        // ActionInterface - interface to perform actions
        //

        bool ActionInterface.selfAction => false;

        /// <summary>
        /// Action buttons reuse the slot display, so they show the same cooldown fill.
        /// </summary>
        SlotDisplay ActionInterface.GetActionDisplay (int level) => ((SlotInterface)this).GetSlotDisplay (level);

        bool ActionInterface.ActionAvailable (Character actor, Attributes actorStats, Piece target, Attributes targetStats,
                                              out AssaultRollData rollData, out AssaultDamageData damageData)
        {
            // Needs a non-null, assaultable target and no remaining cooldown before range is
            // tested against the map distance between actor and target.
            if (target != null && target.assaultable && m_coolDown < 1)
            {
                float distance = actor.mapPosition.DistanceTo (target.mapPosition);
                if (m_data.assault.AssaultInRange (target, distance))
                {
                    // The roll uses the actor's level and both sides' attributes. Damage uses
                    // those attributes plus the gadget boost.
                    rollData = m_data.assault.CalculateAttack (this, actor.level, actorStats, targetStats);
                    damageData = m_data.assault.damage.CalculateDamage (actorStats, m_data.gadget.boost, null, targetStats);
                    return true;
                }
            }

            // Out parameters must be assigned on every path, so a refusal returns empty defaults.
            rollData = new AssaultRollData();
            damageData = new AssaultDamageData();
            return false;
        }

        bool ActionInterface.UseAction (Character actor, Piece target)
        {
            // Repeats the target and cooldown checks from ActionAvailable, without the range test,
            // and logs an error instead of refusing quietly.
            if (target == null || !target.assaultable)
                Debug.LogError ("Secondary target invalid: " + name);
            else if (m_coolDown > 0)
                Debug.LogError ("Secondary cooling down: " + name);
            else
            {
                // The cooldown starts at the moment of use, so later ProcessTurn calls count down
                // from the value StartCoolDown returns.
                m_coolDown = m_data.assault.StartCoolDown();
                actor.HandleAssaultAction (target, this);
                return true;
            }

            return false;
        }

        //
        // AssaultInterface - interface to perform assaults
        //

        BoostData AssaultInterface.boostData => m_data.gadget.boost;

        /// <summary>
        /// There is no per-level skill boost, and the next line returns the same assault data at
        /// every level.
        /// </summary>
        AssaultSkill AssaultInterface.GetSkillBoost (int level) => null;

        AssaultData AssaultInterface.GetAssaultData (int level) => m_data.assault;

        bool AssaultInterface.GetAnimation (out string animation, out bool showTrail)
        {
            // A null or empty animation name means there is no animation, so the out values become
            // an empty string and false.
            if (!string.IsNullOrEmpty (m_data.animation))
            {
                animation = m_data.animation;
                showTrail = m_data.showTrail;
                return true;
            }
            else
            {
                animation = string.Empty;
                showTrail = false;
                return false;
            }
        }

        /// <summary>
        /// Each finished assault lowers this item's condition through the off-hand base.
        /// </summary>
        void AssaultInterface.AssaultComplete () => DegradeCondition ();

        string SlotInterface.name => name;

        string ActionInterface.name => name;

        string AssaultInterface.name => name;
    }
}
