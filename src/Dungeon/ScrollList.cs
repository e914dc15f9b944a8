/*
 * Asset listing scroll assets for one slot kind; it shares its resource folder with ScrollData.
 * GetListItems returns, in list order, each scroll whose name does not match any inventory item's
 * slot name. The inventory is assumed to hold a single slot kind, and only its first item is
 * checked against m_slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class ScrollList : ScriptableObject, SlotListInterface
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Scrolls";

		#pragma warning disable 0649

        [SerializeField]
        private SlotData.Kind m_slot;
        [SerializeField]
        private string m_listName;
        [SerializeField]
        private Sprite m_listIcon;
        
		[SerializeField]
        private List<ScrollData> m_scrolls;

		#pragma warning restore 0649

        public SlotData.Kind slot { get { return m_slot; } }
        public string listName { get { return m_listName; } }
        public Sprite listIcon { get { return m_listIcon; } }
        
        public List<SlotInterface> GetListItems(List<Plunder> inventory)
        {
            List<SlotInterface> list = new List<SlotInterface>();
            
            // On a mismatch an empty list is returned. A null or empty inventory skips the check.
            if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot) {
                Debug.LogError("ScrollList slot mismatch: " + inventory[0].slotInterface.slot);
                return list;
            }

            // Ownership is decided by name alone. Example: 3 scrolls with 1 owned by name gives 2;
            // a null inventory gives all 3.
            foreach (ScrollData data in m_scrolls) {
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
