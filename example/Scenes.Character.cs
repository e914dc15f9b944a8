using UnityEngine;
using Dungeon;

public static partial class Scenes
{
	/// <summary>
	/// The character creation pushed from the title's empty slot: lineage and vocation pickers
	/// (from the data), the sex and hand pickers (their entries in the enums' order) and the name.
	/// </summary>
	public static void Character()
	{
		CharacterScene scene = Make<CharacterScene>(null, "CharacterScene",
			"m_sexes", new[] { Characteristic("Male"), Characteristic("Female") },
			"m_hands", new[] { Characteristic("Right Handed"), Characteristic("Left Handed") }, "m_startGold", 100);
		// A picker's item is a UI prefab: its RectTransform's height sets the item pitch.
		foreach (string list in new[] { "m_lineageList", "m_vocationList", "m_sexList", "m_handList" })
		{
			Get<CharacteristicModel>(Get<CharacteristicListModel>(scene, list), "m_itemPrefab").gameObject.AddComponent<RectTransform>();
		}
	}

	static CharacteristicData Characteristic(string display)
	{
		object data = new CharacteristicData();
		Set(data, "m_display", display);
		return (CharacteristicData)data;
	}
}
