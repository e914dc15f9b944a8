/*
 * Holds the editor-set data for an assault skill: its plunder, description, animation settings and
 * a list of assault entries, each tagged with a level. GetAssault chooses which entry applies at a
 * given level.
 */
using System;
using System.Collections.Generic;

using QuareVia;

using UnityEngine;

namespace Dungeon {
[Serializable]
public struct SkillAssaultLevel {

   [SerializeField]
   private int m_level;

   [SerializeField]
   private AssaultData m_assault;

   public int level {

      get {
         return m_level;
      }

   }

   public AssaultData assault {

      get {
         return m_assault;
      }

   }

}
public class SkillAssaultData : ScriptableObject {

   public const string RESOURCE_FOLDER = "Dungeon/Plunders/Skills";

   [SerializeField]
   private PlunderData m_plunder;

   [SerializeField, TextArea(2, 5), Header("Skill")]
   private string m_description;

   [SerializeField]
   private List<SkillAssaultLevel> m_assaults;

   [SerializeField, Header("Animation")]
   private string m_animation;

   [SerializeField]
   private bool m_showTrail;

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

   public string animation {

      get {
         return m_animation;
      }

   }

   public bool showTrail {

      get {
         return m_showTrail;
      }

   }

   /// <summary>
   /// Returns the entry with the highest level not above the given level, and falls back to the
   /// lowest-level entry when none qualifies. Example: with entries at levels 2 and 5, level 4
   /// gives level 2, level 1 also gives level 2, and level 7 gives level 5. An empty list returns
   /// null with skillLevel -1.
   /// </summary>
   public AssaultData GetAssault(int level, out int skillLevel) {
      AssaultData lowest = null;
      int lowestLevel = -1;
      AssaultData skill = null;
      skillLevel = -1;
      foreach (SkillAssaultLevel sal in m_assaults) {
         if (lowest == null || sal.level < lowestLevel) {
            lowest = sal.assault;
            lowestLevel = sal.level;
         }
         // skillLevel starts at -1, so any entry at level 0 or above can qualify. The comparisons
         // are strict, so among entries of equal level the earlier one is kept.
         if (level >= sal.level && skillLevel < sal.level) {
            skill = sal.assault;
            skillLevel = sal.level;
         }
      }
      if (skill == null) {
         skill = lowest;
         skillLevel = lowestLevel;
      }
      return skill;
   }

}

}
