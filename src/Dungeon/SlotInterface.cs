using System.Collections.Generic;

namespace Dungeon
{
	/// <summary>
	/// Common view of anything that can sit in an equipment or inventory slot, and of its data
	/// asset in shop lists; level-dependent answers use the player's level.
	/// </summary>
	public interface SlotInterface
	{
		string name { get; }
		SlotData.Kind slot { get; }
		/// <summary>
		/// Folio key; null when the item is not recorded in the folio.
		/// </summary>
		string slotKey { get; }
		bool slotScarce { get; }
		int slotCost { get; }
		string slotDisplayName { get; }
		bool IsSlotAvailable(int level);
		SlotDisplay GetSlotDisplay(int level);
		string GetSlotDetail(int level, Attributes attributes);
		List<SlotValueData> GetSlotValues(int level, Attributes attributes);
	}
}
