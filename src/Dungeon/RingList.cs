/*
 * Asset listing ring assets for one slot kind. GetListItems returns, in list order, every ring
 * whose name does not match any inventory item's slot name, which leaves out rings already owned.
 * The inventory is assumed to hold a single slot kind, and only its first item is checked against
 * m_slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class RingList : ScriptableObject, SlotListInterface
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Rings";

		#pragma warning disable 0649

        [SerializeField]
        private SlotData.Kind m_slot;
        [SerializeField]
        private string m_listName;
        [SerializeField]
        private Sprite m_listIcon;
        
		[SerializeField]
        private List<RingData> m_rings;

		#pragma warning restore 0649

        public SlotData.Kind slot { get { return m_slot; } }
        public string listName { get { return m_listName; } }
        public Sprite listIcon { get { return m_listIcon; } }
        
        public List<SlotInterface> GetListItems(List<Plunder> inventory)
        {
            List<SlotInterface> list = new List<SlotInterface>();
            
            // A mismatch on the first item gives an empty list. A null or empty inventory skips
            // the check.
            if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot) {
                Debug.LogError("RingList slot mismatch: " + inventory[0].slotInterface.slot);
                return list;
            }

            // Matching is by name only. Example: 5 rings with 2 owned by name gives the other 3; a
            // null inventory gives all 5.
            foreach (RingData data in m_rings) {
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
