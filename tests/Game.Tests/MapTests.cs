/*
 * Plays slot 0 from the title onto a map scene and checks what the map does on arrival and on its
 * buttons. This covers which map opens, graduation, warning popups driven by PlayerPrefs and the
 * save's items, the paid travel arrow, and the gates on dungeon doors. PlaySlot0 writes an edited
 * save before the title shows. Replay pops back to the title, edits the in-memory save and plays
 * again, so each later check sees the new state. Texts are found by searching every Text object,
 * and private fields are read through Scenes.Get and reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Dungeon;
using QuareVia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The map's jobs: continue, arrival, travel and entering a dungeon.
	/// </summary>
	public class MapTests : GameTest
	{
		internal static string Scene => SceneManager.GetActiveScene().name;

		/// <summary>
		/// Starts the game with a Fighter of that level and gold in slot 0 (changed as given),
		/// written before the logo loads the saves, and plays it from the title.
		/// </summary>
		internal static void PlaySlot0(int level, int gold, Action<GameSave> change = null)
		{
			StartGame();
			Master.instance.CreateGameSave(0, "Ann", level, LineageData.GetLineages(LineageData.Scope.PLAYER)[0],
				VocationData.GetVocation("Fighter"), BipedModel.Sex.FEMALE, BipedModel.Hand.RIGHT, gold);
			// The change is applied to the in-memory save and then written, so the title's slot
			// reads the edited values.
			change?.Invoke(Master.instance.GetGameSave(0));
			Master.instance.WriteGameSave();
			RunUntil(() => Scene == "Title" && !InterfaceStack.inTransition);
			Play();
		}

		/// <summary>Presses Play on slot 0 of the title and waits on the map.</summary>
		internal static void Play()
		{
			// First throws if no SaveModel holds slot 0.
			Object.FindObjectsOfType(typeof(SaveModel)).Cast<SaveModel>().First(s => Scenes.Get<int>(s, "m_saveSlot") == 0).OnPlayButton();
			Settle();
		}

		/// <summary>Back to the title, the save changed as given, and Play again.</summary>
		static void Replay(Action<GameSave> change)
		{
			InterfaceStack.PopScene();
			Settle();
			change(Master.instance.GetGameSave(0));
			Play();
		}

		internal static void Settle()
		{
			// One frame first, so the transition has begun; otherwise RunUntil could return at
			// once, before inTransition is set.
			EngineHost.Frame();
			RunUntil(() => !InterfaceStack.inTransition);
		}

		/// <summary>Whether an active Text shows that.</summary>
		internal static bool Shows(string text)
		{
			// Matches substrings on every Text found, so a shorter text also matches inside a
			// longer one.
			return Object.FindObjectsOfType(typeof(Text)).Cast<Text>().Any(t => t.text.Contains(text));
		}

		internal static T OnMap<T>(string field)
		{
			return Scenes.Get<T>(Object.FindObjectOfType<MapScene>(), field);
		}

		static DungeonView Door(string dungeon)
		{
			return Object.FindObjectsOfType(typeof(DungeonModel)).Cast<DungeonModel>().First(d => d.name == dungeon).GetComponentInChildren<DungeonView>();
		}

		/// <summary>
		/// Reads the slot 0 file from this test's temporary data folder, freshly on each access.
		/// </summary>
		internal string SaveFile => File.ReadAllText(Path.Combine(m_dataPath, "save_0.txt"));

		[Fact]
		public void PlayOnAFilledSlotOpensTheAcademyAndWritesItAsTheLastMap()
		{
			// The save names "Map", yet an unpaid save opens the academy and that choice is
			// written back as the last map.
			PlaySlot0(0, 0, save => save.lastMap = "Map");

			Assert.Equal("Academy", Scene);
			Assert.True(Shows("Ann"));
			Assert.Contains("lastMap=\"Academy\"", SaveFile);
		}

		[Fact]
		public void TheLastMapIsOpenedOnlyWhenPaidAndGraduated()
		{
			StartGame();
			Master.instance.CreateGameSave(0, "Ann", 2, LineageData.GetLineages(LineageData.Scope.PLAYER)[0],
				VocationData.GetVocation("Fighter"), BipedModel.Sex.FEMALE, BipedModel.Hand.RIGHT, 0);
			// Level 2 is not enough on its own: the last map stays the academy until the app is
			// bought.
			Assert.Equal("Academy", Master.instance.GetLastMapSave());

			UM_InAppPurchaseManager.Instance.SetPurchasedForTest("unlock_app");
			Master.instance.PurchaseUnlockApp(result => { });
			Assert.Equal("Map", Master.instance.GetLastMapSave());
			// Once bought, clearing graduation sends the last map back to the academy, so both
			// conditions are needed.
			Master.instance.GetGameSave(0).graduated = false;
			Assert.Equal("Academy", Master.instance.GetLastMapSave());
		}

		[Fact]
		public void AFinishedAcademyHandsOutTheDiplomaOnArrival()
		{
			// Every lesson with one star counts as a finished academy, which shows the diploma on
			// arrival and writes it to the save.
			PlaySlot0(1, 0, save => save.academy = Enumerable.Repeat(1, GameSave.ACADEMY_DUNGEON_COUNT).ToArray());

			Assert.True(Shows("Graduation!"));
			Assert.Contains("diploma=\"True\"", SaveFile);
			OnMap<GraduationModel>("m_graduationModel").ButtonOptionOne();
			Assert.False(Shows("Graduation!"));
		}

		[Fact]
		public void TheWarningOffersTheTripToTheStore()
		{
			// The potion limit of 5 set in the prefs triggers the potion warning, whose first
			// option travels to the store.
			PlayerPrefs.SetInt("WarningPotion", 5);
			PlaySlot0(0, 0);

			Assert.True(Shows("exceeded your minimum potion limit"));
			OnMap<PopupOneModel>("m_warningPopup").ButtonOptionOne();
			Settle();

			Assert.Equal("Store", Scene);
		}

		[Fact]
		public void WarningsFollowTheRepairPrefAndTheItemCount()
		{
			// The second plunder's degradation of 60 raises no warning until the WarningRepair
			// pref of 50 is set.
			PlaySlot0(0, 0, save => save.player.plunders[1].degrade = 60);
			Assert.False(Shows("Warning!"));

			PlayerPrefs.SetInt("WarningRepair", 50);
			Replay(save => { });
			Assert.True(Shows("exceeded your maximum degradation limit"));
			Scenes.Get<PopupHeadingModel>(OnMap<PopupOneModel>("m_warningPopup"), "m_headingModel").ButtonExit();

			// Six more copies of the first plunder trigger "Too Many Items!", which stays shown
			// after its heading's exit is pressed.
			Replay(save => save.player.plunders.AddRange(Enumerable.Repeat(save.player.plunders[0], 6)));
			Assert.True(Shows("Too Many Items!"));
			Scenes.Get<PopupHeadingModel>(OnMap<PopupOneModel>("m_warningPopup"), "m_headingModel").ButtonExit();
			Assert.True(Shows("Too Many Items!"));
		}

		[Fact]
		public void ZeroPotionsAfterTheAcademyOfferTheStore()
		{
			// At level 2 with 10 gold and no potions, the map offers the store.
			PlaySlot0(2, 10);

			Assert.True(Shows("You have zero potions"));
		}

		[Fact]
		public void TravelIsOfferedForPurchaseWhileATrialThenReplacesTheMap()
		{
			PlaySlot0(0, 0);
			// Before graduation the travel arrow's button is not interactable.
			Assert.False(Scenes.Get<InputButton>(Object.FindObjectOfType<NavigateView>(), "m_input").uiButton.interactable);

			Replay(save => { save.academy = Enumerable.Repeat(1, GameSave.ACADEMY_DUNGEON_COUNT).ToArray(); save.graduated = true; });
			NavigateView arrow = Object.FindObjectOfType<NavigateView>();
			Assert.True(Scenes.Get<InputButton>(arrow, "m_input").uiButton.interactable);
			arrow.OnButton();
			Assert.True(Shows("$2.99"));
			// The first option tries the purchase; the purchase manager has no purchase marked, so
			// it fails and the scene stays on the academy.
			OnMap<PopupOneModel>("m_warningPopup").ButtonOptionOne();
			Assert.True(Shows("could not be completed"));
			OnMap<PopupOneModel>("m_warningPopup").ButtonOptionOne();
			Assert.Equal("Academy", Scene);

			UM_InAppPurchaseManager.Instance.SetPurchasedForTest("unlock_app");
			// After the purchase is marked, the arrow's offer succeeds, and only a later press
			// travels to the map, which is written as the last map.
			arrow.OnButton();
			OnMap<PopupOneModel>("m_warningPopup").ButtonOptionOne();
			Assert.True(Shows("You have unlocked the full version"));
			OnMap<PopupOneModel>("m_warningPopup").ButtonOptionOne();
			arrow.OnButton();
			Settle();
			Assert.Equal("Map", Scene);
			Assert.Contains("lastMap=\"Map\"", SaveFile);
		}

		[Fact]
		public void OnlyTheNextLessonOpensAndItPushesTheGame()
		{
			// With only Academy1 starred, Academy3 is refused with "Finish Lessons", while
			// Academy2 sets the game's private dungeon and queues the Game scene.
			PlaySlot0(0, 0, save => save.academy[0] = 1);

			Door("Academy3").OnButton();
			Assert.True(Shows("Finish Lessons"));
			OnMap<PopupOneModel>("m_warningPopup").ButtonOptionOne();
			Door("Academy2").OnButton();

			Assert.Equal("Academy2", ((DungeonData)typeof(GameScene).GetField("s_dungeon", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).name);
			Assert.Equal("Game", Scenes.Get<string>(Object.FindObjectOfType<InterfaceStack>(), "m_nextScene"));
		}

		[Fact]
		public void EachLessonShowsTheStarsItEarned()
		{
			// One star on Academy1 and two on Academy2 show as that many "on" sprites, counted
			// from the first.
			PlaySlot0(0, 0, save => { save.academy[0] = 1; save.academy[1] = 2; });

			Sprite[] Stars(string dungeon) => new[] { "m_star1", "m_star2", "m_star3" }.Select(star => Scenes.Get<Image>(Door(dungeon), star).sprite).ToArray();
			Sprite on = Master.instance.mapStarOnSprite, off = Master.instance.mapStarOffSprite;
			Assert.Equal(new[] { on, off, off }, Stars("Academy1"));
			Assert.Equal(new[] { on, on, off }, Stars("Academy2"));
		}

		[Fact]
		public void AfterTheAcademyTheLevelGatesTheDungeon()
		{
			UM_InAppPurchaseManager.Instance.SetPurchasedForTest("unlock_app");
			PlaySlot0(2, 0);
			Assert.Equal("Map", Scene);

			// Level 2 is below Deep1's requirement of level 3, so no dungeon is set.
			Door("Deep1").OnButton();
			Assert.True(Shows("You must reach level 3"));
			Assert.Null(typeof(GameScene).GetField("s_dungeon", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		}
	}
}
