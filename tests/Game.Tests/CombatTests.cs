using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dungeon;
using QuareVia;
using SpriteTile;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class CombatTests : GameTest
	{
		const ushort BLOCKING = 8223;

		static string Scene => SceneManager.GetActiveScene().name;
		static Player Hero => GameScene.instance.player;
		static T Part<T>(string field) => Scenes.Get<T>(GameScene.instance, field);

		/// <summary>From the title: a new character in slot 0, its map, then the first academy dungeon's door.</summary>
		static void EnterAcademy1()
		{
			StartGame();
			RunUntil(() => Scene == "Title" && !InterfaceStack.inTransition);
			InterfaceStack.SetTutorialDisable(true);
			Master.instance.CreateGameSave(0, "Ann", 0, LineageData.GetLineages(LineageData.Scope.PLAYER)[0],
				VocationData.GetVocations()[0], BipedModel.Sex.FEMALE, BipedModel.Hand.RIGHT, 0);
			Master.instance.SetGameSave(0);
			InterfaceStack.PushScene(Master.instance.GetLastMapSave());
			RunUntil(() => Scene == "Academy" && !InterfaceStack.inTransition);
			Scenes.Get<DungeonView>(Object.FindObjectsOfType(typeof(DungeonModel)).First(model => model.name == "Academy1"), "m_view").OnButton();
			RunUntil(() => Scene == "Game" && GameScene.levelInitialized && Hero != null && !InterfaceStack.inTransition);
			EngineHost.RunFrames(5);
		}

		/// <summary>One step by the joystick: held for a frame, let go, then the step ends or is blocked.</summary>
		static void Step(Int2 dir)
		{
			InputJoystick joystick = (InputJoystick)Object.FindObjectOfType(typeof(InputJoystick));
			Int2 from = Hero.mapPosition;
			joystick.direction = dir == Int2.UP ? InputJoystick.Direction.U : dir == Int2.DOWN ? InputJoystick.Direction.D
				: dir == Int2.LEFT ? InputJoystick.Direction.L : InputJoystick.Direction.R;
			EngineHost.Frame();
			joystick.direction = InputJoystick.Direction.NONE;
			// A monster may step into the way: then the step is given up.
			for (int i = 0; i < 60 && Hero.mapPosition != from + dir; ++i)
			{
				EngineHost.Frame();
			}
			EngineHost.RunFrames(3);
		}

		/// <summary>Walks the shortest open way to the nearest cell that passes the test, a step at a time if asked.</summary>
		static void WalkTo(System.Func<Int2, bool> goal, int steps = int.MaxValue)
		{
			Int2[] dirs = { Int2.UP, Int2.DOWN, Int2.LEFT, Int2.RIGHT };
			Dictionary<Int2, Int2> from = new Dictionary<Int2, Int2> { { Hero.mapPosition, Hero.mapPosition } };
			Queue<Int2> open = new Queue<Int2>(new[] { Hero.mapPosition });
			Int2 cell = Hero.mapPosition;
			while (!goal(cell))
			{
				cell = open.Dequeue();
				foreach (Int2 dir in dirs)
				{
					Int2 next = cell + dir;
					if (!from.ContainsKey(next) && (Tile.GetColliders(next) & BLOCKING) == 0)
					{
						from[next] = cell;
						open.Enqueue(next);
					}
				}
			}
			List<Int2> path = new List<Int2>();
			for (; cell != Hero.mapPosition; cell = from[cell])
			{
				path.Insert(0, cell);
			}
			foreach (Int2 next in path.Take(steps))
			{
				Step(next + -Hero.mapPosition);
			}
		}

		/// <summary>A tap on the main action button.</summary>
		static void Action()
		{
			ActionButtonModel action = Scenes.Get<ActionButtonModel>(Part<MenuModel>("m_menuModel"), "m_actionModel");
			action.ButtonEnter(null);
			action.ButtonDown(null);
			EngineHost.Frame();
			action.ButtonUp(null);
			action.ButtonExit(null);
			EngineHost.RunFrames(5);
		}

		/// <summary>Walks up to each monster, which may come on too, and attacks until it dies; some attacks miss.</summary>
		internal static void Fight()
		{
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
			Monster monster = Assert.Single(Monster.monsters);
			int before = Hero.experience;
			Door door = ((List<Door>)typeof(Door).GetField("s_doors", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))[0];
			WalkTo(cell => cell.SquareDistanceTo(door.mapPosition) <= 1);
			Action();
			Fight();
			Assert.Empty(Monster.monsters);
			Assert.True(Hero.experience > before);
			Assert.Equal(1, Master.instance.GetFolioMonster(Scenes.Get<MonsterInterface>(monster, "m_monsterInterface")).allVictories);
		}
	}
}
