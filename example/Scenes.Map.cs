using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dungeon;
using QuareVia;

public static partial class Scenes
{
	/// <summary>
	/// The academy map: its lesson dungeons Academy1.. in order, and the way on to the further map.
	/// </summary>
	public static void Academy()
	{
		BuildMap("Academy", Enumerable.Range(1, GameSave.ACADEMY_DUNGEON_COUNT).Select(i => "Academy" + i), "Map");
	}

	/// <summary>
	/// The further map past the academy, with the way back.
	/// </summary>
	public static void Map()
	{
		BuildMap("Map", new[] { "Deep1" }, "Academy");
	}

	/// <summary>
	/// A map: one door a dungeon (its DungeonData asset), one arrow to the next map and the exit
	/// that pops the map.
	/// </summary>
	static void BuildMap(string name, IEnumerable<string> dungeons, string nextMap)
	{
		GameObject map = new GameObject(name + "Scene");
		Add<MapScene>(map,
			"m_dungeons", dungeons.Select(dungeon => Make<DungeonModel>(map.transform, dungeon,
				"m_dungeon", Resources.Load<DungeonData>(DungeonData.RESOURCE_FOLDER + "/" + dungeon))).ToList(),
			"m_navigates", new List<NavigateModel> { Make<NavigateModel>(map.transform, "To" + nextMap, "m_mapScene", nextMap) });
		Make<SceneExitModel>(map.transform, "Exit");
	}

	/// <summary>
	/// Master's door sprites for dungeons from that level up.
	/// </summary>
	static DungeonDoors Doors(int levelMin)
	{
		DungeonDoors doors = new DungeonDoors();
		Set(doors, "m_levelMin", levelMin);
		return doors;
	}
}
