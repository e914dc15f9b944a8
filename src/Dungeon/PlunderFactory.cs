using UnityEngine;

namespace Dungeon
{
	/// <summary>
	/// Non-generic face of PlunderResource, as Plunder's registry holds it.
	/// </summary>
	public interface PlunderFactory
	{
		void LoadData();
		Plunder GetByName(string variant);
		Plunder GetByData(ScriptableObject data);
		Plunder GetBySave(PlunderSave save);
	}
}
