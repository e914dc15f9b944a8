/*
 * Drives the first academy dungeon through the engine host and checks the results. The helpers
 * enter it from the title, step the hero with the joystick, find a breadth-first path over the
 * tile colliders, tap the action button, fight, and collect what drops. The facts then check scene
 * state, HUD text, visited collider bits, and the save and folio files written to disk. Private
 * statics such as the door, drop and start lists are read by reflection. Hero and Part go through
 * GameScene.instance, so they only work after EnterAcademy1. GrowthTests reuses these helpers
 * through a static import.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dungeon;
using QuareVia;
using SpriteTile;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class DungeonTests : GameTest
	{
		/// <summary>
		/// Collider bits that WalkTo treats as impassable: a cell whose colliders share any bit
		/// with this value is never queued.
		/// </summary>
		const ushort BLOCKING = 8223;

		internal static string Scene => SceneManager.GetActiveScene().name;
		internal static GameScene Game => GameScene.instance;
		internal static Player Hero => GameScene.instance.player;
		/// <summary>
		/// Reads a named private field of the live GameScene, so it only works once the game scene
		/// has started.
		/// </summary>
		internal static T Part<T>(string field) => Scenes.Get<T>(GameScene.instance, field);
		/// <summary>
		/// Reads the private static door list. Doors[0] is the first door in it and throws if the
		/// list is empty.
		/// </summary>
		internal static List<Door> Doors => (List<Door>)typeof(Door).GetField("s_doors", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

		/// <summary>
		/// From the title: a new character in slot 0, its map, then the first academy dungeon's door.
		/// </summary>
		internal static void EnterAcademy1(int vocation = 0)
		{
			StartGame();
			RunUntil(() => Scene == "Title" && !InterfaceStack.inTransition);
			InterfaceStack.SetTutorialDisable(true);
			// Slot 0 gets level 0 and no gold: as PlaySlot0 shows, the level is passed third and
			// the gold last. The lineage is the first player lineage and the vocation is taken by
			// index.
			Master.instance.CreateGameSave(0, "Ann", 0, LineageData.GetLineages(LineageData.Scope.PLAYER)[0],
				VocationData.GetVocations()[vocation], BipedModel.Sex.FEMALE, BipedModel.Hand.RIGHT, 0);
			Master.instance.SetGameSave(0);
			// Pushes whatever map GetLastMapSave names; the wait below expects the academy, which
			// MapTests shows is the answer for an unpaid save.
			InterfaceStack.PushScene(Master.instance.GetLastMapSave());
			RunUntil(() => Scene == "Academy" && !InterfaceStack.inTransition);
			// First throws if no DungeonModel is named Academy1.
			Scenes.Get<DungeonView>(Object.FindObjectsOfType(typeof(DungeonModel)).First(model => model.name == "Academy1"), "m_view").OnButton();
			RunUntil(() => Scene == "Game" && GameScene.levelInitialized && Hero != null && !InterfaceStack.inTransition);
			EngineHost.RunFrames(5);
		}

		/// <summary>One step by the joystick: held for a frame, let go, then the step ends or is blocked.</summary>
		internal static void Step(Int2 dir)
		{
			InputJoystick joystick = (InputJoystick)Object.FindObjectOfType(typeof(InputJoystick));
			Int2 from = Hero.mapPosition;
			// Anything other than up, down or left maps to right, including a diagonal or a zero
			// offset.
			joystick.direction = dir == Int2.UP ? InputJoystick.Direction.U : dir == Int2.DOWN ? InputJoystick.Direction.D
				: dir == Int2.LEFT ? InputJoystick.Direction.L : InputJoystick.Direction.R;
			// The direction is held for a single frame and then released, so the joystick asks for
			// exactly one step.
			EngineHost.Frame();
			joystick.direction = InputJoystick.Direction.NONE;
			// A monster may step into the way: then the step is given up.
			for (int i = 0; i < 60 && Hero.mapPosition != from + dir; ++i)
			{
				EngineHost.Frame();
			}
			// Runs three more frames whether the hero arrived or not; a blocked step ends here
			// without failing.
			EngineHost.RunFrames(3);
		}

		/// <summary>Walks the shortest open way to the nearest cell that passes the test, a step at a time if asked.</summary>
		internal static void WalkTo(System.Func<Int2, bool> goal, int steps = int.MaxValue)
		{
			Int2[] dirs = { Int2.UP, Int2.DOWN, Int2.LEFT, Int2.RIGHT };
			// Maps each reached cell to the cell it was reached from. The start maps to itself, so
			// the dictionary also serves as the set of seen cells.
			Dictionary<Int2, Int2> from = new Dictionary<Int2, Int2> { { Hero.mapPosition, Hero.mapPosition } };
			Queue<Int2> open = new Queue<Int2>(new[] { Hero.mapPosition });
			Int2 cell = Hero.mapPosition;
			// The goal is tested on each dequeued cell. If the hero's own cell already passes, the
			// path is empty and no step is taken.
			while (!goal(cell))
			{
				// The search has no other bound: if no reachable open cell passes the test,
				// Dequeue throws once the queue runs empty.
				cell = open.Dequeue();
				foreach (Int2 dir in dirs)
				{
					Int2 next = cell + dir;
					// A neighbour is queued at most once, and only if it is open.
					if (!from.ContainsKey(next) && (Tile.GetColliders(next) & BLOCKING) == 0)
					{
						from[next] = cell;
						open.Enqueue(next);
					}
				}
			}
			List<Int2> path = new List<Int2>();
			// Follows the predecessors back to the hero and inserts each cell at the front. For
			// example, from (0,0) to a goal at (2,0) the path is [(1,0), (2,0)].
			for (; cell != Hero.mapPosition; cell = from[cell])
			{
				path.Insert(0, cell);
			}
			// Each direction is recomputed from where the hero actually stands, not from the
			// previous path cell.
			foreach (Int2 next in path.Take(steps))
			{
				Step(next + -Hero.mapPosition);
			}
		}

		/// <summary>A tap on the main action button.</summary>
		internal static void Action()
		{
			ActionButtonModel action = Scenes.Get<ActionButtonModel>(Part<MenuModel>("m_menuModel"), "m_actionModel");
			// Replays a pointer tap in order: enter, down, one frame, up, exit. Every call gets
			// null event data.
			action.ButtonEnter(null);
			action.ButtonDown(null);
			EngineHost.Frame();
			action.ButtonUp(null);
			action.ButtonExit(null);
			EngineHost.RunFrames(5);
		}

		static List<Drop> Drops => (List<Drop>)typeof(Drop).GetField("s_drops", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

		/// <summary>Opens the door, fights the monster, opens each chest, then walks onto what dropped.</summary>
		internal static void OpenEverything()
		{
			Door door = Doors[0];
			WalkTo(cell => cell.SquareDistanceTo(door.mapPosition) <= 1);
			Action();
			Fight();
			// Iterates over a copy, because opening a stash empties Stash.stashes, as the chest
			// fact asserts.
			foreach (Stash stash in Stash.stashes.ToList())
			{
				// Chests are approached to a SquareDistanceTo of at most 2, whereas the door uses
				// 1.
				WalkTo(cell => cell.SquareDistanceTo(stash.mapPosition) <= 2);
				Action();
			}
			// Drop positions are copied before walking, since walking onto a drop picks it up and
			// the live list shrinks to empty.
			foreach (Int2 drop in Drops.ConvertAll(d => d.mapPosition))
			{
				WalkTo(cell => cell == drop);
			}
		}

		/// <summary>
		/// Rereads save_0.txt on every access, so two reads taken around an action compare the
		/// file's state before and after it.
		/// </summary>
		internal static string Save => File.ReadAllText(Path.Combine(UnityEngine.Application.persistentDataPath, "save_0.txt"));

		[Fact]
		public void EnteringADungeonPlacesThePlayerOnTheStartCellAndShowsTheHud()
		{
			EnterAcademy1();
			// The hero must stand on the first entry of RoleStart's private start list.
			var starts = (List<DraleLin.RoleLocation>)typeof(RoleStart).GetField("s_locations", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Assert.Equal(starts[0].position, Hero.mapPosition);
			Assert.Equal("100/100", Scenes.Get<Text>(Part<HudModel>("m_hudModel"), "m_heartText").text);
			// The start cell already carries the visited bit, which is what the mini map reveals
			// from.
			Assert.NotEqual(0, Tile.GetColliders(Hero.mapPosition) & GameScene.VISITED_COLLIDER_MASK);
		}

		[Fact]
		public void TheJoystickWalksWallsAndTheClosedDoorBlockAndTheMiniMapRevealsWhatIsSeen()
		{
			EnterAcademy1();
			Door door = Doors[0];
			WalkTo(cell => cell.SquareDistanceTo(door.mapPosition) == 1);
			Int2 toDoor = door.mapPosition + -Hero.mapPosition;
			Int2 beyond = door.mapPosition + toDoor;
			// The cell past the door must not be visited yet, so the later check proves the room
			// was revealed by walking through.
			Assert.Equal(0, Tile.GetColliders(beyond) & GameScene.VISITED_COLLIDER_MASK);

			// Into the closed door and, beside it, into the wall: the player stays.
			Int2 at = Hero.mapPosition;
			// Sets the private direction field so the push stays held for all ten frames, unlike
			// Step, which releases after one.
			Scenes.Set((InputJoystick)Object.FindObjectOfType(typeof(InputJoystick)), "m_direction", toDoor == Int2.UP ? InputJoystick.Direction.U
				: toDoor == Int2.DOWN ? InputJoystick.Direction.D : toDoor == Int2.LEFT ? InputJoystick.Direction.L : InputJoystick.Direction.R);
			EngineHost.RunFrames(10);
			Assert.Equal(at, Hero.mapPosition);

			// Opened, the door lets the player through and the room beyond is seen.
			Action();
			// The first step moves onto the opened door's cell and the second moves into the cell
			// beyond it.
			Step(toDoor);
			Step(toDoor);
			Assert.Equal(beyond, Hero.mapPosition);
			Assert.NotEqual(0, Tile.GetColliders(beyond) & GameScene.VISITED_COLLIDER_MASK);
			Game.ButtonShowMiniMap();
			EngineHost.RunFrames(2);
			Assert.True(Part<MiniMapModel>("m_miniMapModel").gameObject.activeSelf);
		}

		[Fact]
		public void TheFieldOfViewReportsTheOpenCellsInRangeVisibleAlsoBesideAWall()
		{
			// A 7 by 7 floor with a wall diagonal to the center: the open cell beside it ends a row's
			// blocked run.
			ushort[] cells = new ushort[49];
			// Cell (4,4) of a row-major 7 by 7 grid centred on (3,3) holds 8, the same bit passed
			// below as the blocking mask. The radius is 2.
			cells[4 + 4 * 7] = 8;
			HashSet<Int2> seen = new HashSet<Int2>(), hidden = new HashSet<Int2>();
			new FovShadow().SetVisibleMap(new ColliderCell(new Int2(3, 3), new Int2(7, 7), cells), 2, FovShadow.Walls.SHOW, 8,
				(cell, visible) => (visible ? seen : hidden).Add(cell.pos));
			// The callback receives visible and hidden cells alike; an empty hidden set means
			// every reported cell was visible.
			Assert.Empty(hidden);
			Assert.Contains(new Int2(4, 3), seen);
			Assert.Contains(new Int2(3, 5), seen);
		}

		[Fact]
		public void ChestsDropTheirPlunderWhichIsPickedUpAndTheKeyEnablesSavingWithStars()
		{
			EnterAcademy1();
			OpenEverything();
			Assert.Empty(Stash.stashes);
			RunUntil(() => Drops.Count == 0);
			// The cap from the chests must now be offered as a helmet choice in the inventory.
			Assert.Contains(Hero.inventory.GetSlotChoices(SlotData.Kind.HELMET), plunder => plunder.name == "Cap");

			Game.ButtonExit();
			EngineHost.RunFrames(2);
			// With the key held, the exit popup is headed "Save Progress"; without it, the next
			// fact shows "Abandon Dungeon".
			PopupOneModel exit = Part<PopupOneModel>("m_exitPopup");
			Assert.Equal("Save Progress", Scenes.Get<Text>(Scenes.Get<PopupHeadingModel>(exit, "m_headingModel"), "m_headingText").text);
			exit.ButtonOptionOne();
			RunUntil(() => Scene == "Result" && !InterfaceStack.inTransition);
			// Academy1 is the academy's first lesson: three stars.
			Assert.Contains("I0=\"3\"", Save);
			Assert.Contains("variant=\"Cap\"", Save);
			Assert.Contains("Cap", File.ReadAllText(Path.Combine(UnityEngine.Application.persistentDataPath, "folio.txt")));
			ResultScene result = (ResultScene)Object.FindObjectOfType(typeof(ResultScene));
			Assert.Equal("Ann", Scenes.Get<Text>(result, "m_playerName").text);
			// The dungeon, treasure and monster star images must all use the result scene's "on"
			// sprite.
			Assert.All(new[] { "m_dungeonImage", "m_treasureImage", "m_monsterImage" }, star => Assert.Same(Scenes.Get<Sprite>(result, "m_starOn"), Scenes.Get<Image>(result, star).sprite));

			result.ButtonDone();
			RunUntil(() => Scene == "Academy" && !InterfaceStack.inTransition);
			// The map shows the stars, and the next lesson opens.
			DungeonView[] views = Object.FindObjectsOfType(typeof(DungeonModel)).Cast<DungeonModel>().OrderBy(model => model.name).Select(model => Scenes.Get<DungeonView>(model, "m_view")).ToArray();
			Assert.All(new[] { "m_star1", "m_star2", "m_star3" }, star => Assert.Same(Master.instance.mapStarOnSprite, Scenes.Get<Image>(views[0], star).sprite));
			// A negative m_needLevel marks Academy2 as open; Academy3 keeps a non-negative one.
			Assert.True(Scenes.Get<int>(views[1], "m_needLevel") < 0);
			Assert.True(Scenes.Get<int>(views[2], "m_needLevel") >= 0);
		}

		[Fact]
		public void WithoutTheKeyTheExitOnlyAbandonsAndNothingIsSaved()
		{
			EnterAcademy1();
			string before = Save;
			Game.ButtonExit();
			EngineHost.RunFrames(2);
			PopupOneModel exit = Part<PopupOneModel>("m_exitPopup");
			Assert.Equal("Abandon Dungeon", Scenes.Get<Text>(Scenes.Get<PopupHeadingModel>(exit, "m_headingModel"), "m_headingText").text);
			exit.ButtonOptionOne();
			RunUntil(() => Scene == "Academy" && !InterfaceStack.inTransition);
			// Abandoning writes nothing: the file is unchanged and the first lesson still has no
			// stars.
			Assert.Equal(before, Save);
			Assert.Contains("I0=\"0\"", Save);
		}

		[Fact]
		public void TheDungeonSettingsKeepZoomVolumeAndMenuSideInThePrefs()
		{
			EnterAcademy1();
			Game.ButtonShowSettings();
			EngineHost.RunFrames(2);
			GameSettingsModel settings = Part<GameSettingsModel>("m_settingsModel");
			settings.ButtonZoom(5);
			settings.ButtonSound(0.25f);
			settings.ButtonMenuSwap();
			Scenes.Get<PopupHeadingModel>(settings, "m_headingModel").ButtonExit();
			EngineHost.RunFrames(2);
			// Each setting must reach PlayerPrefs once the settings popup is closed.
			Assert.Equal(5, PlayerPrefs.GetInt(MapModel.ZOOM_PREF_KEY));
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("VolumeSound"));
			Assert.Equal(1, PlayerPrefs.GetInt(MenuModel.MENU_SWAP_PREF_KEY));
		}

		/// <summary>Walks up to each monster, which may come on too, and attacks until it dies; some attacks miss.</summary>
		internal static void Fight()
		{
			// At most 100 rounds, each either one step toward the first monster or one attack, so
			// the loop may end with monsters alive. Callers assert on the result.
			for (int i = 0; i < 100 && Monster.monsters.Count > 0; ++i)
			{
				Monster monster = Monster.monsters[0];
				if (Hero.mapPosition.SquareDistanceTo(monster.mapPosition) > 1)
					WalkTo(cell => cell.SquareDistanceTo(monster.mapPosition) <= 1, 1);
				else
					Action();
			}
		}

		[Fact]
		public void TheActionButtonAttacksTheMonsterUntilItDiesAndGivesExperience()
		{
			EnterAcademy1();
			// Assert.Single fails unless the dungeon holds exactly one monster.
			Monster monster = Assert.Single(Monster.monsters);
			int before = Hero.experience;
			Door door = Doors[0];
			WalkTo(cell => cell.SquareDistanceTo(door.mapPosition) <= 1);
			Action();
			Fight();
			Assert.Empty(Monster.monsters);
			Assert.True(Hero.experience > before);
			// The folio counts this monster's victories by its MonsterInterface, read from the
			// monster killed.
			Assert.Equal(1, Master.instance.GetFolioMonster(Scenes.Get<MonsterInterface>(monster, "m_monsterInterface")).allVictories);
		}
	}
}
