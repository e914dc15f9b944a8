/*
 * Value holding one ready slot's plunder, action and auto-use flag; its save omits the action.
 */
namespace Dungeon
{
	public struct ReadySlot
	{
		public Plunder plunder { get; set; }
		public ActionInterface action { get; set; }
		public bool autoUse { get; set; }

		public ReadySave GetSave()
		{
			return new ReadySave()
			{
				plunder = plunder != null ? plunder.GetSave() : null,
				autoUse = autoUse,
			};
		}
	}
}
