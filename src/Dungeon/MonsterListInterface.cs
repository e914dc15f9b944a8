using System.Collections.Generic;

namespace Dungeon
{
	/// <summary>
	/// Catalogue row of the monster folio.
	/// </summary>
	public interface MonsterListInterface
	{
		string name { get; }
		List<MonsterInterface> GetListItems();
	}
}
