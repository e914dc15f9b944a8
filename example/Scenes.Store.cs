using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using Dungeon;

public static partial class Scenes
{
	/// <summary>
	/// The store pushed from the map: refill and repair rows, then one row a plunder list.
	/// </summary>
	public static void Store()
	{
		StoreScene store = Make<StoreScene>(null, "StoreScene", "m_lists", PlunderLists(),
			"m_storeEquipTutorial", "StoreEquip", "m_storeReadyTutorial", "StoreReady");
		Tutorials(store.transform);
		Rows(store);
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
	/// the row pitch. An item's action text is on its action button, and hides with it.
	/// </summary>
	static void Rows(Component scene)
	{
		RectPrefab(scene, "m_listPrefab");
		RectPrefab(scene, "m_itemPrefab");
		SlotItemModel item = Get<SlotItemModel>(scene, "m_itemPrefab");
		Get<Text>(item, "m_actionButtonText").transform.SetParent(Get<InputButton>(item, "m_actionButton").transform, false);
	}
}
