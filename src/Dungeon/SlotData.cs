/*
 * Describes one equipment slot kind: its display name, equip and clear texts, and default item.
 * The assets are loaded from Resources into a static table keyed by kind. LoadData must run before
 * GetData. It keeps whichever asset per kind loads first and logs duplicates, assets of kind NONE,
 * and any kind left without an asset. GetData logs and returns null for a kind that was not
 * loaded.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Dungeon {
public class SlotData : ScriptableObject {

   /// <summary>
   /// NONE is never stored, because LoadData rejects assets of that kind.
   /// </summary>
   public enum Kind {
      NONE,
      HELMET,
      ARMOR,
      BOOT,
      PRIMARY,
      OFF_HAND,
      RING,
      SKILL_WEAK,
      SKILL_STRONG,
      SCROLL,
      POTION,
      READY,
   }

   public const string RESOURCE_FOLDER = "Dungeon/Characters/Slots";

   /// <summary>
   /// Static and never cleared, so a second LoadData call reports every kind as a duplicate.
   /// </summary>
   static Dictionary<Kind, SlotData> s_data = new Dictionary<Kind, SlotData>();

   [SerializeField]
   Kind m_kind;

   [SerializeField]
   string m_display;

   [SerializeField]
   string m_equipText;

   [SerializeField]
   string m_clearText;

   [SerializeField]
   ScriptableObject m_defaultItem;

   public Kind kind {

      get {
         return m_kind;
      }

   }

   public string display {

      get {
         return m_display;
      }

   }

   public string equipText {

      get {
         return m_equipText;
      }

   }

   public string clearText {

      get {
         return m_clearText;
      }

   }

   public ScriptableObject defaultItem {

      get {
         return m_defaultItem;
      }

   }

   static public void LoadData() {
      SlotData[] data = Resources.LoadAll<SlotData>(RESOURCE_FOLDER);
      foreach (SlotData d in data) {
         if (d.kind == Kind.NONE) {
            Debug.LogError("Slot data kind NONE");
         }
         else if (!s_data.ContainsKey(d.m_kind)) {
            s_data.Add(d.m_kind, d);
         }
         else {
            Debug.LogError("Duplicate slot data: " + d.m_kind);
         }
      }
      // Runs after loading so that every kind except NONE with no asset is reported once.
      foreach (Kind k in Enum.GetValues(typeof(Kind))) {
         if (k != Kind.NONE && !s_data.ContainsKey(k)) {
            Debug.LogError("Missing slot data: " + k);
         }
      }
   }

   static public SlotData GetData(Kind kind) {
      if (s_data.ContainsKey(kind)) {
         return s_data[kind];
      }
      Debug.LogError("No slot data: " + kind);
      return null;
   }

}

}
