/*
 * Asset listing the armors for one slot kind; GetListItems returns the ArmorData entries whose
 * names match no item in the given inventory, in list order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	public class ArmorList : ScriptableObject, SlotListInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Armors";

		[SerializeField]
		private SlotData.Kind m_slot;
		[SerializeField]
		private string m_listName;
		[SerializeField]
		private Sprite m_listIcon;
		[SerializeField]
		private List<ArmorData> m_armors;

		public SlotData.Kind slot { get { return m_slot; } }
		public string listName { get { return m_listName; } }
		public Sprite listIcon { get { return m_listIcon; } }

		public List<SlotInterface> GetListItems(List<Plunder> inventory)
		{
			var result = new List<SlotInterface>();

			// Only the first inventory item's slot is checked, and on a mismatch the method logs
			// and returns an empty list. A null or empty inventory returns every armor.
			if (inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot)
			{
				Debug.LogError("ArmorList slot mismatch: " + inventory[0].slotInterface.slot);
				return result;
			}

			foreach (var data in m_armors)
			{
				bool find = false;
				if (inventory != null)
				{
					foreach (var plunder in inventory)
					{
						// Match is by name alone.
						if (plunder.slotInterface.name == data.name)
						{
							find = true;
							break;
						}
					}
				}

				if (!find)
					result.Add(data);
			}

			return result;
		}

		string SlotListInterface.name { get { return this.name; } }
	}
}
