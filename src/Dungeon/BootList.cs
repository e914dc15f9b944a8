/*
 * Serialized list of BootData assets for one slot, used to offer the boots that are not already in
 * the given inventory.
 */
using FunSound;
using QuareVia;
using WP8Native;
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
/// Listing of boot plunder by slot
/// </summary>
public class BootList : ScriptableObject, SlotListInterface
{
	public const string RESOURCE_FOLDER = "Dungeon/Plunders/Boots";


	#region Constructors

	[SerializeField]
	SlotData.Kind m_slot;

	[SerializeField]
	string m_listName;

	[SerializeField]
	Sprite m_listIcon;

	[SerializeField]
	List<BootData> m_boots;

	#endregion Constructors


	#region Properties/Indexers

	public SlotData.Kind slot
	{
		get
		{
			return this.m_slot;
		}
	}

	public string listName
	{
		get
		{
			return this.m_listName;
		}
	}

	public Sprite listIcon
	{
		get
		{
			return this.m_listIcon;
		}
	}

	#endregion Properties/Indexers


	#region Methods

	public List<SlotInterface> GetListItems(List<Plunder> inventory)
	{
		List<SlotInterface> results = new List<Dungeon.SlotInterface>();

		// Only the first inventory item's slot is checked; a mismatch logs an error and returns an
		// empty list.
		if(inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != this.m_slot){
			Debug.LogError("BootList slot mismatch: " + inventory[0].slotInterface.slot);
			return results;
		}

		// A listed boot is kept unless some inventory item has the same name; a null inventory
		// keeps them all. Matching is by name only, so any plunder with the asset's name hides it.
		foreach(BootData data in this.m_boots){
			bool found = false;
			if(inventory != null){
				foreach(Plunder plunder in inventory){
					if(plunder.slotInterface.name == data.name){
						found = true;
						break;
					}
				}
			}

			if(!found){
				results.Add(data);
			}
		}
		return results;
	}

	#endregion Methods


	#region SlotListInterface

	string SlotListInterface.name
	{
		get
		{
			return this.name;
		}
	}

	#endregion SlotListInterface
}

}
