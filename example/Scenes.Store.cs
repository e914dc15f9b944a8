using UnityEngine;
using Dungeon;

public static partial class Scenes
{
	/// <summary>
	/// The store pushed from the map: refill and repair rows, then one row a plunder list.
	/// </summary>
	public static void Store()
	{
		Rows(Make<StoreScene>(null, "StoreScene", "m_lists", PlunderLists(),
			"m_storeEquipTutorial", "StoreEquip", "m_storeReadyTutorial", "StoreReady"));
	}

	/// <summary>
	/// The item folio pushed from the title: the same plunder lists, owned, common or rare.
	/// </summary>
	public static void PlunderFolio()
	{
		Rows(Make<PlunderScene>(null, "PlunderScene", "m_lists", PlunderLists()));
	}

	/// <summary>
	/// The list and item rows are UI prefabs placed by their own RectTransform, whose height sets
	/// the row pitch.
	/// </summary>
	static void Rows(Component scene)
	{
		foreach (string row in new[] { "m_listPrefab", "m_itemPrefab" })
		{
			Component prefab = Get<Component>(scene, row);
			Set(prefab, "m_rectTransform", prefab.gameObject.AddComponent<RectTransform>());
		}
	}
}
