/*
 * Serialized list of HelmetData assets for one slot, used to offer the helmets that are not
 * already in the given inventory.
 */
using FunSound;
using QuareVia;
using WP8Native;
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
/// Listing of helmet plunder by slot
/// </summary>
public class HelmetList : ScriptableObject, SlotListInterface
{
	public const string RESOURCE_FOLDER = "Dungeon/Plunders/Helmets";


	#region Constructors

	[SerializeField]
	SlotData.Kind m_slot;

	[SerializeField]
	string m_listName;

	[SerializeField]
	Sprite m_listIcon;

	[SerializeField]
	List<HelmetData> m_helmets;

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
			Debug.LogError("HelmetList slot mismatch: " + inventory[0].slotInterface.slot);
			return results;
		}

		// A listed helmet is kept unless some inventory item has the same name; a null inventory
		// keeps them all. Because matching is by name only, any plunder with the asset's name
		// hides it.
		foreach(HelmetData data in this.m_helmets){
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
