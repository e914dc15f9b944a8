/*
 * Builds the dungeon scene and the result scene that follows it. Game makes a GameScene root and
 * puts the map camera, the map, the ready buttons and slots, the menu, the chooser and the summary
 * under it. It then adds GameScene itself, holding references to those parts, so Fill only creates
 * what is still null. Tutorials and blank sound clips come after the scene component.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using Dungeon;
using FunSound;

public static partial class Scenes
{
	/// <summary>
	/// The dungeon pushed from a map after GameScene.SetDungeon: one map camera shared by the scene,
	/// its map view and the menu; four ready buttons and four summary ready slots; the result scene
	/// on saving; the dungeon's tutorials by name.
	/// </summary>
	public static void Game()
	{
		GameObject game = new GameObject("GameScene");
		Camera camera = Make<Camera>(game.transform, "MapCamera");
		// The camera made above goes to the map here and to the scene below, so both use one
		// camera.
		MapModel map = Make<MapModel>(game.transform, "Map", "m_mapCamera", camera, "m_sightDistance", 6,
			"m_zoomDistanceMin", 4, "m_zoomDistanceMax", 8, "m_plunderFadeTime", 2.0f);
		ActionButtonModel[] ready = new ActionButtonModel[4];
		ReadySlotModels[] readySlots = new ReadySlotModels[4];
		for (int i = 0; i < ready.Length; i++)
		{
			ready[i] = Make<ActionButtonModel>(game.transform, "Ready" + i);
			// The slot is boxed so Set's reflective writes land on a single copy, which is then
			// unboxed back into the array.
			object slot = readySlots[i];
			Set(slot, "m_slotModel", Make<SlotModel>(game.transform, "ReadySlot" + i));
			Set(slot, "m_checkModel", Make<AutoCheckModel>(game.transform, "ReadyCheck" + i));
			readySlots[i] = (ReadySlotModels)slot;
		}
		MenuModel menu = Make<MenuModel>(game.transform, "Menu", "m_mapModel", map, "m_readyModels", ready);
		Set(menu, "m_rectSwaps", new[] { Make<RectTransform>(menu.transform, "Side") });
		ChooserModel chooser = Make<ChooserModel>(game.transform, "Chooser");
		// Gives the chooser's slot prefab its own RectTransform and stores it in the prefab.
		RectPrefab(chooser, "m_slotPrefab");
		SummaryModel summary = Make<SummaryModel>(game.transform, "Summary", "m_readyModels", readySlots, "m_chooserModel", chooser,
			"m_confirmPopup", Part(typeof(PopupOneModel), game.transform, "SummaryPopup", 0));
		// These are hidden only after Make has run, so Fill has already built their children.
		chooser.gameObject.SetActive(false);
		summary.gameObject.SetActive(false);
		// Added last on the root, so each part it references already exists and Fill fills only
		// the fields still null.
		GameScene scene = Add<GameScene>(game, "m_mapCamera", camera, "m_mapModel", map, "m_menuModel", menu, "m_chooserModel", chooser,
			"m_summaryModel", summary,
			"m_fadeDuration", 0.5f, "m_saveExit", "Result",
			"m_moveTutorial", "DungeonMove", "m_doorTutorial", "DungeonDoor", "m_stashTutorial", "DungeonStash",
			"m_dropPlunderTutorial", "DungeonDropPlunder", "m_monsterPlunderTutorial", "DungeonMonsterPlunder",
			"m_monsterExperienceTutorial", "DungeonMonsterExperience", "m_monsterTutorial", "DungeonMonster",
			"m_manyTargetTutorial", "DungeonManyTargets", "m_pickupTreasureTutorial", "DungeonPickupTreasure",
			"m_pickupPotionTutorial", "DungeonPickupPotion", "m_pickupHelmetTutorial", "DungeonPickupHelmet",
			"m_pickupArmorTutorial", "DungeonPickupArmor", "m_pickupBootTutorial", "DungeonPickupBoot",
			"m_pickupRingTutorial", "DungeonPickupRing", "m_pickupScrollTutorial", "DungeonPickupScroll",
			"m_pickupPrimaryRightTutorial", "DungeonPickupPrimary", "m_pickupPrimaryLeftTutorial", "DungeonPickupPrimary",
			"m_pickupOffHandRightTutorial", "DungeonPickupOffHand", "m_pickupOffHandLeftTutorial", "DungeonPickupOffHand",
			"m_dropKeyTutorial", "DungeonDropKey", "m_pickupKeyTutorial", "DungeonPickupKey",
			"m_miniMapTutorial", "DungeonMiniMap", "m_summaryTutorial", "DungeonSummary", "m_levelUpTutorial", "DungeonLevelUp",
			"m_lowHealthTutorial", "DungeonLowHealth", "m_ongoingTutorial", "DungeonOngoing", "m_defeatTutorial", "DungeonDefeat");
		Tutorials(game.transform);
		// Each game sound a blank clip.
		foreach (FieldInfo field in typeof(GameScene).GetFields(FIELDS).Where(field => field.FieldType == typeof(SoundClip)))
		{
			// Fill leaves ScriptableObject fields null, so each SoundClip field gets a blank
			// instance here. Because FIELDS includes DeclaredOnly, only fields declared on
			// GameScene itself are covered.
			field.SetValue(scene, ScriptableObject.CreateInstance<SoundClip>());
		}
	}

	/// <summary>
	/// The result that replaces the dungeon on saving: the player's name and the three stars.
	/// </summary>
	public static void Result()
	{
		// There are no settings, so Fill supplies every null serialized field of ResultScene.
		Make<ResultScene>(null, "ResultScene");
	}
}
