/*
 * Defines the trait kinds and each kind's display data: label, colour, icon and whether its value
 * is scaled. These are ScriptableObject assets loaded from a resource folder into a static lookup
 * keyed by kind. TraitTune pairs a kind with an integer amount. LoadInfo has to run before
 * GetInfo; until it does, every lookup fails and logs an error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {
[Serializable]
public struct TraitTune {

   [SerializeField]
   private TraitInfo.Kind m_trait;

   [SerializeField]
   private int m_tune;

   public TraitTune(TraitInfo.Kind trait, int tune) {
      m_trait = trait;
      m_tune = tune;
   }

   public TraitInfo.Kind trait {

      get {
         return m_trait;
      }

   }

   public int tune {

      get {
         return m_tune;
      }

   }

}

public class TraitInfo : ScriptableObject {

   public enum Kind {
      NONE,
      HEALTH,
      SPEED,
      COMBAT,
      AIM,
      DEFENSE,
      MAGIC,
      DISPEL,
      DAMAGE_HEALTH,
      DAMAGE_MAGIC,
   }

   public const string RESOURCE_FOLDER = "Dungeon/Characters/Traits";

   static Dictionary<Kind, TraitInfo> s_dataAll = new Dictionary<Kind, TraitInfo>();

   [SerializeField]
   Kind m_kind;

   [SerializeField]
   string m_label;

   [SerializeField]
   Color m_color;

   [SerializeField]
   Sprite m_iconSprite;

   [SerializeField]
   bool m_scaledValue;

   public Kind kind {

      get {
         return m_kind;
      }

   }

   public string label {

      get {
         return m_label;
      }

   }

   public Color color {

      get {
         return m_color;
      }

   }

   public Sprite iconSprite {

      get {
         return m_iconSprite;
      }

   }

   public bool scaledValue {

      get {
         return m_scaledValue;
      }

   }

   /// <summary>
   /// Assets of kind NONE, and any later asset whose kind is already present, are skipped with an
   /// error. Afterwards every non-NONE kind that has no asset is reported. Calling this a second
   /// time adds nothing and reports each asset as a duplicate.
   /// </summary>
   static public void LoadInfo() {
      TraitInfo[] data = Resources.LoadAll<TraitInfo>(RESOURCE_FOLDER);
      foreach (TraitInfo d in data) {
         if (d.kind == Kind.NONE) {
            Debug.LogError("Trait kind NONE");
         }
         else if (!s_dataAll.ContainsKey(d.m_kind)) {
            s_dataAll.Add(d.m_kind, d);
         }
         else {
            Debug.LogError("Duplicate info: " + d.m_kind);
         }
      }
      foreach (Kind k in Enum.GetValues(typeof(Kind))) {
         if (k != Kind.NONE && !s_dataAll.ContainsKey(k)) {
            Debug.LogError("Missing info: " + k);
         }
      }
   }

   /// <summary>
   /// Returns null and logs an error for any kind with no loaded asset, which always includes NONE.
   /// </summary>
   static public TraitInfo GetInfo(Kind kind) {
      if (s_dataAll.ContainsKey(kind)) {
         return s_dataAll[kind];
      }
      Debug.LogError("No trait: " + kind);
      return null;
   }

}

}
