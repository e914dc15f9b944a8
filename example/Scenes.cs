using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using Dungeon;
using Object = UnityEngine.Object;

/// <summary>
/// The scene files' part: one builder a scene name, making the scene's root objects with what the
/// inspector would have set. Every serialized reference left null is filled the way a scene holds
/// it, so a builder sets only the few real settings.
/// </summary>
public static partial class Scenes
{
	const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Parts that show themselves on demand start hidden, as they are saved in the scenes.
	static readonly Type[] s_hidden = { typeof(PopupModel), typeof(LoadingModel), typeof(TutorialPopupModel), typeof(TutorialSkipModel) };

	public static void RegisterAll()
	{
		EngineHost.RegisterScene("Startup", Startup);
		EngineHost.RegisterScene("Logo", Logo);
		EngineHost.RegisterScene("Intro", Intro);
		EngineHost.RegisterScene("Title", Title);
		EngineHost.RegisterScene("Character", Character);
		EngineHost.RegisterScene("Academy", Academy);
		EngineHost.RegisterScene("Map", Map);
		EngineHost.RegisterScene("Store", Store);
		EngineHost.RegisterScene("Plunder", PlunderFolio);
		EngineHost.RegisterScene("Monster", MonsterFolio);
		EngineHost.RegisterScene("Setting", Setting);
		EngineHost.RegisterScene("Credits", Credits);
		EngineHost.RegisterScene("Game", Game);
		EngineHost.RegisterScene("Result", Result);
	}

	/// <summary>
	/// The first scene: the persistent services and the splash that moves on to the logo.
	/// </summary>
	public static void Startup()
	{
		Make<Master>(null, "Master",
			"m_connectingText", "Connecting...", "m_connectingColor", Color.white,
			"m_loadingText", "Loading...", "m_loadingColor", Color.white,
			"m_tuneDifficulty", 0, "m_hitPointScale", 10, "m_boostCostScale", 3, "m_activeRange", 8,
			"m_aspectHealth", Resources.Load<AspectInfo>("Dungeon/Aspects/Health"),
			"m_fighterData", Resources.Load<VocationData>("Dungeon/Characters/Vocations/Fighter"),
			"m_wizardData", Resources.Load<VocationData>("Dungeon/Characters/Vocations/Wizard"),
			"m_baseTunes", new List<TraitTune> { new TraitTune(TraitInfo.Kind.HEALTH, 10), new TraitTune(TraitInfo.Kind.SPEED, 10),
				new TraitTune(TraitInfo.Kind.COMBAT, 10), new TraitTune(TraitInfo.Kind.AIM, 10), new TraitTune(TraitInfo.Kind.DEFENSE, 10),
				new TraitTune(TraitInfo.Kind.MAGIC, 10), new TraitTune(TraitInfo.Kind.DISPEL, 10) },
			"m_playerModel", Prefab(typeof(BipedModel), "PlayerModel", 0), "m_hitPrefab", HitPrefab(),
			"m_emptyPotion", Resources.Load<PotionData>("Dungeon/Plunders/Potions/Potion"),
			"m_emptyTreasure", Resources.Load<TreasureData>("Dungeon/Plunders/Treasures/Purse"),
			"m_academyPotions", 3,
			"m_monsterList", Resources.LoadAll<MonsterList>(MonsterList.RESOURCE_FOLDER).FirstOrDefault(),
			"m_defaultMaterial", Resources.Load<AspectAnimation>("Dungeon/Aspects/Anim/Default"),
			"m_settingScene", "Setting", "m_storeScene", "Store", "m_gameScene", "Game",
			"m_academyMapScene", "Academy", "m_defaultMapScene", "Map",
			"m_dungeonDoorSprites", new List<DungeonDoors> { Doors(0), Doors(3) });
		InterfaceStack stack = Make<InterfaceStack>(null, "InterfaceStack", "m_fadeDuration", 0.1f);
		Get<Image>(stack, "m_transitionImage").gameObject.SetActive(false);
		Tutorials(stack.transform);
		Make<TipText>(null, "TipText", "m_textTips", new List<string> { "Potions restore health.",
			"Find the dungeon key and exit with it to save your progress.", "Sell what you do not need at the store." });
		Make<LevelPlunder>(null, "LevelPlunder", "m_valueCap", new List<int> { 20, 40, 60, 80, 100, 150, 200, 300, 400, 600, 1000 },
			"m_lists", PlunderLists());
		Make<StartupScene>(null, "StartupScene", "m_nextScene", "Logo", "m_minSeconds", 0);
	}

	public static void Logo()
	{
		Make<LogoScene>(null, "LogoScene", "m_minSeconds", 0, "m_nextScene", "Intro");
	}

	public static void Intro()
	{
		IntroScene intro = Make<IntroScene>(null, "IntroScene",
			"m_storyText", "The academy trains new heroes in its dungeons.",
			"m_minSeconds", 0, "m_joinSeconds", 0, "m_scrollTime", 2.0f, "m_nextScene", "Title");
		// The story text scrolls inside the story panel, so it hides with it.
		Get<Text>(intro, "m_storyDisplay").transform.SetParent(Get<RectTransform>(intro, "m_storyRect"), false);
	}

	public static void Title()
	{
		GameObject title = new GameObject("TitleScene");
		SaveModel[] saves = new SaveModel[Master.SAVE_SLOT_COUNT];
		for (int i = 0; i < saves.Length; i++)
		{
			saves[i] = Make<SaveModel>(title.transform, "Save" + i);
		}
		Tutorials(title.transform);
		Add<TitleScene>(title, "m_saveModels", saves,
			"m_characterScene", "Character", "m_plunderScene", "Plunder", "m_monsterScene", "Monster",
			"m_newCharacterTutorial", "NewCharacter", "m_replayCharacterTutorial", "ReplayCharacter",
			"m_deleteCharacterTutorial", "DeleteCharacter", "m_gameServicesTutorial", "GameServices",
			"m_rateUsTutorial", "RateUs");
		Make<SettingsModel>(title.transform, "Settings");
	}

	/// <summary>
	/// The plunder lists (SlotListInterface assets) in the plunder folders, as the scenes list them.
	/// </summary>
	public static List<ScriptableObject> PlunderLists()
	{
		string[] folders = { ArmorList.RESOURCE_FOLDER, BootList.RESOURCE_FOLDER, HelmetList.RESOURCE_FOLDER, PrimaryList.RESOURCE_FOLDER,
			OffHandList.RESOURCE_FOLDER, RingList.RESOURCE_FOLDER, ScrollList.RESOURCE_FOLDER };
		return folders.SelectMany(folder => Resources.LoadAll<ScriptableObject>(folder)).Where(asset => asset is SlotListInterface).ToList();
	}

	/// <summary>
	/// Adds a T on a new object under parent (a root when null), sets the named fields
	/// (name, value pairs) and fills the rest. Only inside a builder, where Awake waits for it.
	/// </summary>
	public static T Make<T>(Transform parent, string name, params object[] settings) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return Add<T>(go, settings);
	}

	/// <summary>
	/// Adds a T on go, sets the named fields and fills the rest.
	/// </summary>
	public static T Add<T>(GameObject go, params object[] settings) where T : Component
	{
		T component = go.AddComponent<T>();
		for (int i = 0; i < settings.Length; i += 2)
		{
			Set(component, (string)settings[i], settings[i + 1]);
		}
		Fill(component, go.transform, 0);
		return component;
	}

	/// <summary>
	/// Sets a field by name, private ones and base classes' included.
	/// </summary>
	public static void Set(object target, string name, object value)
	{
		FieldInfo field = Field(target.GetType(), name);
		if (value != null && !field.FieldType.IsInstanceOfType(value))
		{
			value = Convert.ChangeType(value, field.FieldType);
		}
		field.SetValue(target, value);
	}

	public static T Get<T>(object target, string name)
	{
		return (T)Field(target.GetType(), name).GetValue(target);
	}

	static FieldInfo Field(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, FIELDS);
			if (field != null)
			{
				return field;
			}
		}
		throw new MissingFieldException(type.Name, name);
	}

	/// <summary>
	/// The game's tutorials. A tutorial runs once for each TutorialDataModel that holds it, and the
	/// last model made registers, so every scene that starts tutorials holds its own, fresh, as
	/// each scene file would.
	/// </summary>
	public static TutorialDataModel Tutorials(Transform parent)
	{
		return Make<TutorialDataModel>(parent, "Tutorials", "m_tutorials", new List<TutorialData> {
			Tutorial("NewCharacter", "Welcome to the academy, where new heroes learn in its dungeons.", "Tap Create on an empty slot to make a new character."),
			Tutorial("ReplayCharacter", "Tap a character to play on."),
			Tutorial("DeleteCharacter", "Tap Delete to remove a character."),
			Tutorial("GameServices", "Leaderboards and achievements are on the title."),
			Tutorial("RateUs", "Please rate the game."),
			Tutorial("StoreEquip", "Select an item you own and tap Equip to wear it."),
			Tutorial("StoreReady", "Ready scrolls from the summary in the dungeon."),
			Tutorial("DungeonMove", "Hold the joystick to walk."),
			Tutorial("DungeonDoor", "Tap the action button to open the door."),
			Tutorial("DungeonStash", "Tap the action button to open the chest."),
			Tutorial("DungeonDropPlunder", "Walk onto plunder to pick it up."),
			Tutorial("DungeonMonsterPlunder", "The monster dropped plunder."),
			Tutorial("DungeonMonsterExperience", "Defeated monsters give experience."),
			Tutorial("DungeonMonster", "Tap the action button to attack."),
			Tutorial("DungeonManyTargets", "Tap the target button to pick another target."),
			Tutorial("DungeonPickupTreasure", "Treasure adds to your gold."),
			Tutorial("DungeonPickupPotion", "Potions heal you when health is low."),
			Tutorial("DungeonPickupHelmet", "Wear helmets from the summary."),
			Tutorial("DungeonPickupArmor", "Wear armor from the summary."),
			Tutorial("DungeonPickupBoot", "Wear boots from the summary."),
			Tutorial("DungeonPickupRing", "Wear rings from the summary."),
			Tutorial("DungeonPickupScroll", "Ready scrolls from the summary."),
			Tutorial("DungeonPickupPrimary", "Hold weapons from the summary."),
			Tutorial("DungeonPickupOffHand", "Hold shields and bows from the summary."),
			Tutorial("DungeonDropKey", "The dungeon key! Walk onto it."),
			Tutorial("DungeonPickupKey", "With the key, tap Exit to save and leave."),
			Tutorial("DungeonMiniMap", "The map shows the places you have seen."),
			Tutorial("DungeonSummary", "The summary shows your gear and skills."),
			Tutorial("DungeonLevelUp", "You gained a level."),
			Tutorial("ShowWeakSkills", "New weak skills are readied from the summary."),
			Tutorial("ShowStrongSkills", "New strong skills are readied from the summary."),
			Tutorial("DungeonLowHealth", "Your health is low."),
			Tutorial("DungeonOngoing", "Effects show under your health."),
			Tutorial("DungeonDefeat", "Defeated! Nothing found in the dungeon is kept.") });
	}

	/// <summary>
	/// A tutorial of plain text steps, each ending when the player closes it.
	/// </summary>
	static TutorialData Tutorial(string name, params string[] texts)
	{
		List<TutorialStep> steps = new List<TutorialStep>();
		foreach (string text in texts)
		{
			TutorialStep step = new TutorialStep();
			Set(step, "m_text", text);
			Set(step, "m_endOnHide", true);
			object skips = new TutorialSkipData();
			Set(skips, "m_skipBottom", true);
			Set(step, "m_activeSkips", skips);
			steps.Add(step);
		}
		TutorialData tutorial = new TutorialData();
		Set(tutorial, "m_name", name);
		Set(tutorial, "m_steps", steps);
		return tutorial;
	}

	/// <summary>
	/// Gives the serialized fields left null what a loaded scene holds: a component reference a new
	/// child with that component (a prefab for a field named ...Prefab), art a blank asset, strings
	/// "", arrays and lists empty, [Serializable] classes and structs new, each filled in turn.
	/// Data assets (ScriptableObjects) stay as set.
	/// </summary>
	static void Fill(object target, Transform parent, int depth)
	{
		if (depth > 8)
		{
			return;
		}
		for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(FIELDS))
			{
				if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)))
				{
					continue;
				}
				object value = field.GetValue(target);
				Type type = field.FieldType;
				if (typeof(Object).IsAssignableFrom(type))
				{
					if (value == null && !type.IsAbstract && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(Object) && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour))
					{
						string name = field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name;
						field.SetValue(target, field.Name.EndsWith("Prefab") ? Prefab(type, name, depth + 1) : Part(type, parent, name, depth + 1));
					}
				}
				else if (type == typeof(string))
				{
					if (value == null)
					{
						field.SetValue(target, "");
					}
				}
				else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
				{
					if (value == null)
					{
						field.SetValue(target, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
					}
					else
					{
						foreach (object item in (IList)value)
						{
							if (item != null && !(item is Object) && item.GetType().Assembly == typeof(Master).Assembly && item.GetType().IsClass && item.GetType().IsDefined(typeof(SerializableAttribute), false))
							{
								Fill(item, parent, depth + 1);
							}
						}
					}
				}
				else if (type.Assembly == typeof(Master).Assembly && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsEnum && !type.IsAbstract)
				{
					if (value == null)
					{
						value = Activator.CreateInstance(type, true);
					}
					Fill(value, parent, depth + 1);
					field.SetValue(target, value);
				}
			}
		}
	}

	/// <summary>
	/// A blank part: a new child object holding the component (or the object itself), or an art
	/// asset named after the field.
	/// </summary>
	static object Part(Type type, Transform parent, string name, int depth)
	{
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			Object art = type.GetConstructor(FIELDS & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? (Object)Activator.CreateInstance(type, true) : null;
			if (art != null)
			{
				art.name = name;
			}
			return art;
		}
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		if (type == typeof(GameObject))
		{
			return go;
		}
		if (type == typeof(Transform))
		{
			return go.transform;
		}
		Component component = go.AddComponent(type);
		Fill(component, go.transform, depth);
		foreach (Type hidden in s_hidden)
		{
			if (hidden.IsInstanceOfType(component))
			{
				go.SetActive(false);
			}
		}
		return component;
	}

	/// <summary>
	/// A prefab asset: a blank part taken out of the live world.
	/// </summary>
	static object Prefab(Type type, string name, int depth)
	{
		object part = Part(type, null, name, depth);
		GameObject go = part as GameObject ?? (part as Component)?.gameObject;
		if (go != null)
		{
			EngineHost.MakePrefab(go);
		}
		return part;
	}
}
