namespace Dungeon
{
	/// <summary>
	/// Item or skill used from the action bar.
	/// </summary>
	public interface ActionInterface
	{
		string name { get; }
		/// <summary>
		/// True when the action targets the actor itself rather than another piece.
		/// </summary>
		bool selfAction { get; }
		SlotDisplay GetActionDisplay(int level);
		/// <summary>
		/// Whether the action can be used on the target now, with the roll and damage it would
		/// give; both are defaults when it cannot.
		/// </summary>
		bool ActionAvailable(Character actor, Attributes actorStats, Piece target, Attributes targetStats, out AssaultRollData rollData, out AssaultDamageData damageData);
		bool UseAction(Character actor, Piece target);
	}
}
