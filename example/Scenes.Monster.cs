using System.Linq;
using UnityEngine;
using Dungeon;

public static partial class Scenes
{
	/// <summary>
	/// The monster folio pushed from the title: the master's monster list, one row a monster.
	/// </summary>
	public static void MonsterFolio()
	{
		RectPrefab(Make<MonsterScene>(null, "MonsterScene", "m_list", Resources.LoadAll<MonsterList>(MonsterList.RESOURCE_FOLDER).FirstOrDefault()), "m_itemPrefab");
	}

	/// <summary>
	/// A UI row prefab is placed by its own RectTransform, whose height sets the row pitch.
	/// </summary>
	static void RectPrefab(Component owner, string field)
	{
		Component prefab = Get<Component>(owner, field);
		Set(prefab, "m_rectTransform", prefab.gameObject.AddComponent<RectTransform>());
	}
}
