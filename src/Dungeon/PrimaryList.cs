/*
 * Asset listing the primary weapon assets for one slot kind; it shares its resource folder with
 * PrimaryData. GetListItems returns, in list order, each asset whose name does not match any
 * inventory item's slot name, so owned weapons are left out. The inventory is assumed to hold a
 * single slot kind, and only its first item is checked against m_slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class PrimaryList : ScriptableObject, SlotListInterface
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Primaries";

		#pragma warning disable 0649

        [SerializeField]
        private SlotData.Kind m_slot;
        [SerializeField]
        private string m_listName;
        [SerializeField]
        private Sprite m_listIcon;
        
		[SerializeField]
        private List<PrimaryData> m_primaries;

		#pragma warning restore 0649

        public SlotData.Kind slot { get { return m_slot; } }
        public string listName { get { return m_listName; } }
        public Sprite listIcon { get { return m_listIcon; } }
        
        public List<SlotInterface> GetListItems(List<Plunder> inventory)
        {
            List<SlotInterface> list = new List<SlotInterface>();
            
            // On a slot mismatch an empty list is returned. A null or empty inventory skips the
            // check.
            if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot) {
                Debug.LogError("PrimaryList slot mismatch: " + inventory[0].slotInterface.slot);
                return list;
            }

            // Names are compared by plain string equality. A null inventory offers every asset;
            // with 4 assets and 1 owned by name, 3 are returned.
            foreach (PrimaryData data in m_primaries) {
                bool used = false;
                
                if (inventory != null) {
                    foreach (Plunder gear in inventory) {
                        if (gear.slotInterface.name == data.name) {
                            used = true;
                            break;
                        }
                    }
                }

                if (!used) {
                    list.Add(data);
                }
            }

            return list;
        }

        /// <summary>
        /// Forwards to the asset's Unity object name.
        /// </summary>
        string SlotListInterface.name { get { return base.name; } }
    }
}
