using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	/// <summary>
	/// Catalogue row of a shop or of the plunder folio.
	/// </summary>
	public interface SlotListInterface
	{
		string name { get; }
		SlotData.Kind slot { get; }
		string listName { get; }
		Sprite listIcon { get; }
		/// <summary>
		/// The slot items on offer, given the items already owned; inventory may be null.
		/// </summary>
		List<SlotInterface> GetListItems(List<Plunder> inventory);
	}
}
