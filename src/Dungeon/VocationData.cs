/*
 * Describes a character vocation: a characteristic, starting and readied equipment, and one
 * VocationLevel per player level, each holding trait tunes and equipment. LoadData reads the
 * vocation assets into a name lookup and a list sorted by display. Experience maps to level
 * through a threshold curve whose steps grow with each level. GetLevelFromExperience walks the
 * levels, adding up each one's tunes and equipment until the experience falls short of the next
 * threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {
[Serializable]
public class VocationReady {

   [SerializeField]
   private ScriptableObject m_plunder;

   [SerializeField]
   private bool m_autoUse;

   public VocationReady() {
   }

   public ScriptableObject plunder {

      get {
         return m_plunder;
      }

   }

   public bool autoUse {

      get {
         return m_autoUse;
      }

   }

}

[Serializable]
public class VocationLevel {

   [SerializeField]
   private List<TraitTune> m_traitTunes;

   [SerializeField]
   private List<ScriptableObject> m_equipment;

   public VocationLevel() {
   }

   public List<TraitTune> traitTunes {

      get {
         return m_traitTunes;
      }

   }

   public List<ScriptableObject> equipment {

      get {
         return m_equipment;
      }

   }

   /// <summary>
   /// GetLevelFromExperience calls this once per reached level on the same Attributes, so the tunes
   /// add up level by level.
   /// </summary>
   public void TuneAttributes(Attributes tune) {
      tune.TuneTraits(m_traitTunes);
   }

   /// <summary>
   /// Appends to the caller's list and skips any data that has no matching Plunder.
   /// </summary>
   public void AddEquipment(List<Plunder> equipment) {
      foreach (ScriptableObject s in m_equipment) {
         Plunder p = Plunder.GetByData(s);
         if (p != null) {
            equipment.Add(p);
         }
      }
   }

}

public class VocationData : ScriptableObject {

   public const string RESOURCE_FOLDER = "Dungeon/Characters/Vocations";

   static List<VocationData> s_vocations = new List<VocationData>();
   static Dictionary<string, VocationData> s_byName = new Dictionary<string, VocationData>();

   [SerializeField, Header("Base")]
   CharacteristicData m_characteristic;

   [SerializeField]
   List<ScriptableObject> m_startEquipment;

   [SerializeField]
   List<VocationReady> m_startReadied;

   [SerializeField, Header("Levels")]
   List<VocationLevel> m_levels;

   public string key {

      get {
         return name;
      }

   }

   public CharacteristicData characteristic {

      get {
         return m_characteristic;
      }

   }

   /// <summary>
   /// Assets with a duplicate name are logged and kept out of both collections, so the list and the
   /// dictionary hold the same entries.
   /// </summary>
   static public void LoadData() {
      VocationData[] data = Resources.LoadAll<VocationData>(RESOURCE_FOLDER);
      foreach (VocationData d in data) {
         if (!s_byName.ContainsKey(d.name)) {
            s_vocations.Add(d);
            s_byName.Add(d.name, d);
         }
         else {
            Debug.LogError("Duplicate vocation: " + d.name);
         }
      }
      s_vocations.Sort(delegate(VocationData a, VocationData b) {
         return a.characteristic.display.CompareTo(b.characteristic.display);
      });
   }

   /// <summary>
   /// Returns a new copy of the display-sorted list, so callers can change it without touching the
   /// cached one.
   /// </summary>
   static public List<VocationData> GetVocations() {
      List<VocationData> all = new List<VocationData>();
      for (int i = 0; i < s_byName.Count; i++) {
         all.Add(s_vocations[i]);
      }
      return all;
   }

   static public VocationData GetVocation(string name) {
      if (s_byName.ContainsKey(name)) {
         return s_byName[name];
      }
      Debug.LogError("No vocation: " + name);
      return null;
   }

   /// <summary>
   /// The threshold for level n adds up the step sizes 1000, 2500, 4500, 7000 and so on. Level 0
   /// gives 0 with next 1000, level 1 gives 1000 with next 3500, and level 2 gives 3500 with next
   /// 8000. Levels above the maximum are clamped to it, and at the maximum nextExperience is -1.
   /// </summary>
   static public int GetExperienceFromLevel(int level, out int nextExperience) {
      if (level > Player.PLAYER_LEVEL_MAX)
         level = Player.PLAYER_LEVEL_MAX;
      int exp = 0;
      int inc = 1000;
      for (int i = 1; i <= level; i++) {
         exp += inc;
         inc += 1000 + i * 500;
      }
      if (level < Player.PLAYER_LEVEL_MAX) {
         nextExperience = exp + inc;
      }
      else {
         nextExperience = -1;
      }
      return exp;
   }

   /// <summary>
   /// Resets tune and replaces equipment with a new list. It then applies level 0 and each further
   /// level whose threshold the experience reaches, stopping at PLAYER_LEVEL_MAX. Example: 4000
   /// experience applies levels 0, 1 and 2 and returns 2, because level 3 needs 8000. The count
   /// check only logs an error. With fewer levels the loop runs off the end of the list and returns
   /// the list count.
   /// </summary>
   public int GetLevelFromExperience(int experience, Attributes tune, ref List<Plunder> equipment) {
      int level = 0;
      tune.Clear();
      equipment = new List<Plunder>();
      if (m_levels.Count != Player.PLAYER_LEVEL_MAX + 1) {
         Debug.LogError("VocationData level count does not match player maximum + 1: " + m_levels.Count);
      }
      for (; level < m_levels.Count; level++) {
         m_levels[level].TuneAttributes(tune);
         m_levels[level].AddEquipment(equipment);
         int nextExperience;
         if (level == Player.PLAYER_LEVEL_MAX || experience < GetExperienceFromLevel(level + 1, out nextExperience))
            break;
      }
      return level;
   }

   /// <summary>
   /// Maps experience on an older curve, with steps of 750, 1500, 3000 and so on, to the same
   /// fraction of the matching level on the current curve. Example: 375 is halfway through the
   /// first 750, so it becomes 500, halfway through the current 1000.
   /// </summary>
   static public int ConvertOldExperience(int experience) {
      int currentFilled = 0;
      int currentDelta = 750;
      int convertedFilled = 0;
      int convertedDelta = 1000;
      for (int i = 1; i <= Player.PLAYER_LEVEL_MAX; i++) {
         if (experience < currentFilled + currentDelta) {
            float levelPercent = (float)(experience - currentFilled) / (float)currentDelta;
            return (int)(levelPercent * convertedDelta) + convertedFilled;
         }
         currentFilled += currentDelta;
         currentDelta = i * 1500;
         convertedFilled += convertedDelta;
         convertedDelta += 1000 + i * 500;
      }
      // ERROR: This shouldn't happen!
      return convertedFilled;
   }

   /// <summary>
   /// Builds the trait-increase text for one level, then searches level 0's equipment for a skill
   /// whose entry chosen at level 0 sits at exactly that level. For assault skills GetAssault(0)
   /// returns the lowest-level entry, so a match means this level unlocks that skill. If nothing
   /// matches, the outputs are null and NONE.
   /// </summary>
   public string GetLevelAdjustments(int level, out string skillName, out Sprite skillIcon, out SlotData.Kind skillSlot) {
      SlotDetail d = new SlotDetail();
      if (level >= 0 && level < m_levels.Count) {
         d.SetTraits("Increases", m_levels[level].traitTunes);
      }
      PlunderData pd = null;
      foreach (ScriptableObject s in m_levels[0].equipment) {
         if (s is SkillAspectData) {
            SkillAspectData sad = s as SkillAspectData;
            int aspectLevel;
            AspectInfo aspect = sad.GetAspect(0, out aspectLevel);
            if (aspect != null) {
               if (level == aspectLevel) {
                  pd = sad.plunder;
                  break;
               }
            }
         }
         else if (s is SkillAssaultData) {
            SkillAssaultData sad = s as SkillAssaultData;
            int skillLevel;
            AssaultData assault = sad.GetAssault(0, out skillLevel);
            if (assault != null) {
               if (level == skillLevel) {
                  pd = sad.plunder;
                  break;
               }
            }
         }
         else if (s is SkillBoostData) {
            SkillBoostData sbd = s as SkillBoostData;
            int boostLevel;
            AssaultSkill boost = sbd.GetBoost(0, out boostLevel);
            if (boost != null) {
               if (level == boostLevel) {
                  pd = sbd.plunder;
                  break;
               }
            }
         }
      }
      if (pd != null) {
         skillName = pd.GetDisplayName(null);
         skillIcon = pd.uiSprite;
         skillSlot = pd.slot;
      }
      else {
         skillName = null;
         skillIcon = null;
         skillSlot = SlotData.Kind.NONE;
      }
      return d.text;
   }

   /// <summary>
   /// Starting equipment with no matching Plunder is dropped. Every readied entry still produces a
   /// ReadySave, with a null plunder and autoUse false when it has no Plunder, so readied keeps one
   /// entry per configured slot.
   /// </summary>
   public void InitialSave(out List<PlunderSave> equipment, out List<ReadySave> readied) {
      equipment = new List<PlunderSave>();
      readied = new List<ReadySave>();
      foreach (ScriptableObject s in m_startEquipment) {
         Plunder p = Plunder.GetByData(s);
         if (p != null) {
            equipment.Add(p.GetSave());
         }
      }
      foreach (VocationReady r in m_startReadied) {
         ReadySave rs = new ReadySave();
         Plunder p = Plunder.GetByData(r.plunder);
         if (p != null) {
            rs.plunder = p.GetSave();
            rs.autoUse = r.autoUse;
         }
         else {
            rs.plunder = null;
            rs.autoUse = false;
         }
         readied.Add(rs);
      }
   }

}

}
