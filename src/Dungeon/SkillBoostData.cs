/*
 * Authored data of a skill boost: its plunder entry, description, base cooldown, the weapon hand
 * it needs, and AssaultSkill tiers by level. GetBoost picks the tier for a level, and
 * GetPlayerAssault finds the player's equipped weapon that the boost borrows.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Dungeon {
public class SkillBoostData : ScriptableObject {

   /// <summary>
   /// PRIMARY needs a COMBAT attack in the primary slot; SECONDARY needs an AIM attack in the
   /// off-hand.
   /// </summary>
   public enum Weapon {
      PRIMARY,
      SECONDARY,
   }

   public const string RESOURCE_FOLDER = "Dungeon/Plunders/Skills";

   [SerializeField]
   private PlunderData m_plunder;

   [SerializeField, TextArea(2, 5), Header("Skill")]
   private string m_description;

   [SerializeField]
   private Weapon m_weapon = Weapon.PRIMARY;

   [SerializeField]
   private List<AssaultSkill> m_boosts;

   [SerializeField]
   private int m_baseCoolDown;

   public PlunderData plunder {

      get {
         return m_plunder;
      }

   }

   public string description {

      get {
         return m_description;
      }

   }

   public int baseCoolDown {

      get {
         return m_baseCoolDown;
      }

   }

   /// <summary>
   /// Picks the highest tier at or below level; if none qualifies, it gives the lowest tier with
   /// that tier's own level, so skillLevel can exceed level. With tiers 1, 4 and 7, level 5 gives
   /// tier 4, and level 0 gives tier 1 with skillLevel 1. An empty list gives null and -1.
   /// </summary>
   public AssaultSkill GetBoost(int level, out int skillLevel) {
      AssaultSkill lowest = null;
      int lowestLevel = -1;
      AssaultSkill boost = null;
      skillLevel = -1;
      foreach (AssaultSkill skill in m_boosts) {
         if (lowest == null || skill.level < lowestLevel) {
            lowest = skill;
            lowestLevel = skill.level;
         }
         if (level >= skill.level && skillLevel < skill.level) {
            boost = skill;
            skillLevel = skill.level;
         }
      }
      if (boost == null) {
         boost = lowest;
         skillLevel = lowestLevel;
      }
      return boost;
   }

   /// <summary>
   /// Returns the weapon only if its attack kind matches the hand. An off-hand that is empty or not
   /// an assault returns null without a log; a primary one logs.
   /// </summary>
   public AssaultInterface GetPlayerAssault(Player player) {
      if (player != null) {
         SlotData.Kind slot = (m_weapon == Weapon.PRIMARY) ? SlotData.Kind.PRIMARY : SlotData.Kind.OFF_HAND;
         int changeCost;
         Plunder p = player.inventory.GetSlotSelection(slot, out changeCost);
         if (p is AssaultInterface) {
            AssaultInterface a = p as AssaultInterface;
            AssaultData assault = a.GetAssaultData(player.level);
            if (assault != null) {
               if (m_weapon == Weapon.PRIMARY && assault.attack == TraitInfo.Kind.COMBAT)
                  return a;
               if (m_weapon == Weapon.SECONDARY && assault.attack == TraitInfo.Kind.AIM)
                  return a;
            }
            else
               Debug.LogError("Skill boost assault data missing: " + p.name);
         }
         else if (m_weapon == Weapon.PRIMARY)
            Debug.LogError("Skill boost primary assault missing");
      }
      else
         Debug.LogError("Skill boost player missing");
      return null;
   }

}

}
