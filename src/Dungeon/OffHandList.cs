/*
 * Asset listing the secondary and shield assets that can go in one slot kind. GetListItems offers
 * the assets whose names are not already in the given inventory, secondaries first and then
 * shields. Ownership is matched only by name, so two assets with the same name count as one. The
 * inventory is assumed to hold a single slot kind, and only its first entry is checked against
 * m_slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class OffHandList : ScriptableObject, SlotListInterface
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/OffHands";

		#pragma warning disable 0649

        [SerializeField]
        private SlotData.Kind m_slot;
        [SerializeField]
        private string m_listName;
        [SerializeField]
        private Sprite m_listIcon;
        
		[SerializeField]
        private List<SecondaryData> m_secondaries;
        [SerializeField]
        private List<ShieldData> m_shields;

		#pragma warning restore 0649

        public SlotData.Kind slot { get { return m_slot; } }
        public string listName { get { return m_listName; } }
        public Sprite listIcon { get { return m_listIcon; } }
        
        public List<SlotInterface> GetListItems(List<Plunder> inventory)
        {
            List<SlotInterface> list = new List<SlotInterface>();
            
            // Only the first item is checked; on a mismatch nothing is offered. A null or empty
            // inventory skips the check.
            if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot) {
                Debug.LogError("OffHandList slot mismatch: " + inventory[0].slotInterface.slot);
                return list;
            }

            // Linear scan per asset. Example: 3 secondaries and 2 shields, with an inventory
            // holding one of those shields by name, yields the 3 secondaries followed by the other
            // shield.
            foreach (SecondaryData data in m_secondaries) {
                bool used = false;
                
                // A null inventory means nothing is owned, so every asset is offered.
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

            foreach (ShieldData data in m_shields) {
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
