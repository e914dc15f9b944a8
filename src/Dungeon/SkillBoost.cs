/*
 * A skill item with no attack of its own: it borrows the attack of the player's equipped weapon,
 * found by SkillBoostData.GetPlayerAssault, and adds the AssaultSkill tier picked for the player's
 * level. It serves as slot, action-bar entry and assault source at once. UseAction starts a
 * cooldown in m_coolDown, ProcessTurn counts it down, and both ActionAvailable and UseAction
 * refuse while it is above zero. Boosts are built only by Factory, which SetupFactory registers.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Dungeon {
public class SkillBoost : Plunder, AssaultInterface, ActionInterface, SlotInterface {

   static PlunderResource<SkillBoost, SkillBoostData> s_resources;

   SkillBoostData m_data;
   /// <summary>
   /// Turns left before the boost can be used again; 0 means ready. GetSave does not write it.
   /// </summary>
   int m_coolDown;

   SkillBoost() {
   }

   SlotData.Kind SlotInterface.slot {

      get {
         return m_data.plunder.slot;
      }

   }

   string SlotInterface.slotKey {

      get {
         return null;
      }

   }

   bool SlotInterface.slotScarce {

      get {
         return false;
      }

   }

   int SlotInterface.slotCost {

      get {
         return m_data.plunder.baseCost;
      }

   }

   string SlotInterface.slotDisplayName {

      get {
         return m_data.plunder.GetDisplayName(null);
      }

   }

   /// <summary>
   /// Usable once the lowest tier is reached. With tiers at levels 3 and 6, level 2 gets the
   /// level-3 tier with skillLevel 3 &gt; 2, so GetSkillBoost returns null; level 4 gets that tier
   /// and passes.
   /// </summary>
   bool SlotInterface.IsSlotAvailable(int level) {
      return (this as AssaultInterface).GetSkillBoost(level) != null;
   }

   SlotDisplay SlotInterface.GetSlotDisplay(int level) {
      SlotDisplay d = new SlotDisplay();
      d.icon = m_data.plunder.uiSprite;
      d.material = Master.instance.uiMaterial;
      int skillLevel;
      // Not gated by level, so before the first tier is reached the display still shows the lowest
      // tier's aspect.
      AssaultSkill s = m_data.GetBoost(level, out skillLevel);
      AspectInfo info = null;
      if (s != null) {
         if (s.attackAspect != null)
            info = s.attackAspect;
         else if (s.defenseAspect != null)
            info = s.defenseAspect;
      }
      // The attack aspect wins over the defense aspect, and its icon shows only when that aspect
      // asks for slot display.
      if (info != null && info.slotDisplay)
         d.aspect = info.iconSprite;
      else
         d.aspect = null;
      // With a cooldown, the fill compares the turns left with the base and the label is "t" plus
      // the base turns; without one, the slot shows full and unlabelled.
      if (m_data.baseCoolDown > 0) {
         d.fill = AssaultData.GetCooldDownFill(m_coolDown, m_data.baseCoolDown);
         d.rate = "t" + m_data.baseCoolDown;
      }
      else {
         d.fill = 1f;
         d.rate = String.Empty;
      }
      return d;
   }

   string SlotInterface.GetSlotDetail(int level, Attributes attributes) {
      int skillLevel;
      AssaultSkill s = m_data.GetBoost(level, out skillLevel);
      SlotDetail detail = new SlotDetail(m_data.plunder, level, skillLevel, m_data.baseCoolDown, false, m_data.description);
      if (s != null) {
         detail.SetSkill(s);
      }
      return detail.text;
   }

   /// <summary>
   /// One icon entry for each aspect of the picked tier, so zero to two entries, all with empty
   /// labels.
   /// </summary>
   List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes) {
      List<SlotValueData> values = new List<SlotValueData>();
      int skillLevel;
      AssaultSkill s = m_data.GetBoost(level, out skillLevel);
      if (s != null) {
         if (s.attackAspect != null) {
            SlotValueData v = new SlotValueData(s.attackAspect.iconSprite, String.Empty);
            values.Add(v);
         }
         if (s.defenseAspect != null) {
            SlotValueData v = new SlotValueData(s.defenseAspect.iconSprite, String.Empty);
            values.Add(v);
         }
      }
      return values;
   }

   bool ActionInterface.selfAction {

      get {
         return false;
      }

   }

   SlotDisplay ActionInterface.GetActionDisplay(int level) {
      return (this as SlotInterface).GetSlotDisplay(level);
   }

   /// <summary>
   /// The checks run in this order: the actor is a player, a matching weapon assault exists, the
   /// target is assaultable, the tier is reached, the weapon yields assault data, no cooldown
   /// remains, and the target is in range. Only then are the roll and damage computed, with damage
   /// mixing the weapon's boost data and this tier. Any failed check gives defaults and false.
   /// </summary>
   bool ActionInterface.ActionAvailable(Character actor, Attributes actorStats, Piece target, Attributes targetStats, out AssaultRollData rollData, out AssaultDamageData damageData) {
      if (!(actor is Player)) {
         Debug.LogError("Skill boost actor not player: " + actor.name);
      }
      else if (m_data.GetPlayerAssault(actor as Player) == null) {
         Debug.LogError("Skill boost has no assault: " + name);
      }
      else if (target != null && target.assaultable) {
         int skillLevel;
         AssaultSkill skill = m_data.GetBoost(actor.level, out skillLevel);
         if (skillLevel <= actor.level) {
            AssaultInterface assault = m_data.GetPlayerAssault(actor as Player);
            if (assault != null) {
               AssaultData assaultData = assault.GetAssaultData(actor.level);
               if (assaultData != null && m_coolDown < 1) {
                  float range = actor.mapPosition.DistanceTo(target.mapPosition);
                  if (assaultData.AssaultInRange(target, range)) {
                     rollData = assaultData.CalculateAttack(this, actor.level, actorStats, targetStats);
                     damageData = assaultData.damage.CalculateDamage(actorStats, assault.boostData, skill, targetStats);
                     return true;
                  }
               }
            }
         }
      }
      rollData = new AssaultRollData();
      damageData = new AssaultDamageData();
      return false;
   }

   /// <summary>
   /// Checks only actor, weapon, target and cooldown; level and range are checked only in
   /// ActionAvailable. The cooldown is set before HandleAssaultAction, so the boost already counts
   /// as used while the actor handles the attack.
   /// </summary>
   bool ActionInterface.UseAction(Character actor, Piece target) {
      if (!(actor is Player)) {
         Debug.LogError("Skill boost actor not player: " + actor.name);
      }
      else if (m_data.GetPlayerAssault(actor as Player) == null) {
         Debug.LogError("Skill boost has no assault: " + name);
      }
      else if (target == null || !target.assaultable) {
         Debug.LogError("Skill boost target invalid: " + name);
      }
      else if (m_coolDown > 0) {
         Debug.LogError("Skill boost cooling down: " + name);
      }
      else {
         m_coolDown = AssaultData.StartCoolDown(m_data.baseCoolDown);
         actor.HandleAssaultAction(target, this);
         return true;
      }
      return false;
   }

   /// <summary>
   /// Reads the current game scene's player, not any actor passed elsewhere; null when no matching
   /// weapon is equipped.
   /// </summary>
   BoostData AssaultInterface.boostData {

      get {
         AssaultInterface assault = m_data.GetPlayerAssault(GameScene.instance.player);
         if (assault != null) {
            return assault.boostData;
         }
         return null;
      }

   }

   AssaultSkill AssaultInterface.GetSkillBoost(int level) {
      int skillLevel;
      AssaultSkill skill = m_data.GetBoost(level, out skillLevel);
      return skillLevel <= level ? skill : null;
   }

   AssaultData AssaultInterface.GetAssaultData(int level) {
      if ((this as AssaultInterface).GetSkillBoost(level) != null) {
         AssaultInterface assault = m_data.GetPlayerAssault(GameScene.instance.player);
         if (assault != null) {
            return assault.GetAssaultData(level);
         }
      }
      return null;
   }

   bool AssaultInterface.GetAnimation(out string animation, out bool showTrail) {
      AssaultInterface assault = m_data.GetPlayerAssault(GameScene.instance.player);
      if (assault != null) {
         return assault.GetAnimation(out animation, out showTrail);
      }
      animation = String.Empty;
      showTrail = false;
      return false;
   }

   void AssaultInterface.AssaultComplete() {
   }

   /// <summary>
   /// The slot, action and assault names all return the plunder name.
   /// </summary>
   string SlotInterface.name {

      get {
         return base.name;
      }

   }

   string ActionInterface.name {

      get {
         return base.name;
      }

   }

   string AssaultInterface.name {

      get {
         return base.name;
      }

   }

   /// <summary>
   /// Hides Plunder's own SetupFactory and registers the boost under both its type and its data
   /// type.
   /// </summary>
   new public static void SetupFactory() {
      s_resources = new PlunderResource<SkillBoost, SkillBoostData>(Factory, SkillBoostData.RESOURCE_FOLDER);
      Plunder.AddFactory(typeof(SkillBoost), typeof(SkillBoostData), s_resources);
   }

   /// <summary>
   /// Accepts only data whose exact type is SkillBoostData, and a save that is null or exactly a
   /// PlunderSave. Otherwise it logs and returns null. The save's contents are never read.
   /// </summary>
   static SkillBoost Factory(ScriptableObject data, PlunderSave save) {
      SkillBoost b = null;
      if (data == null) {
         Debug.LogError("Skill boost data missing");
      }
      else if (data.GetType() != typeof(SkillBoostData)) {
         Debug.LogError("Skill boost data mismatch: " + data.GetType().Name);
      }
      else if (save != null && save.GetType() != typeof(PlunderSave)) {
         Debug.LogError("Skill boost save mismatch: " + save.GetType().Name);
      }
      else {
         b = new SkillBoost();
         b.InitializeSkillBoost(data as SkillBoostData);
      }
      return b;
   }

   void InitializeSkillBoost(SkillBoostData data) {
      InitializePlunder(data.name, data.plunder);
      m_data = data;
      m_coolDown = 0;
   }

   /// <summary>
   /// Saves only type and variant, so m_coolDown is lost; a reloaded boost starts ready because
   /// InitializeSkillBoost zeroes it.
   /// </summary>
   override public PlunderSave GetSave() {
      return new PlunderSave {
         type = GetType().Name,
         variant = m_data.name,
      };
   }

   override public SlotInterface slotInterface {

      get {
         return this;
      }

   }

   /// <summary>
   /// One tick per call, returning true when it ticked. Starting from 2, calls return true (1),
   /// true (0), then false.
   /// </summary>
   override public bool ProcessTurn() {
      if (m_coolDown > 0) {
         m_coolDown--;
         return true;
      }
      return false;
   }

   override public void AccumulateTraits(Attributes traits) {
   }

}

}
