/*
 * Drives the title scene through the test host to check its tutorial chain, the unlock purchase,
 * the game service popups, the addresses it opens and the rate prompt. Each test starts with
 * StartAtTitle, then reaches private popup and title fields by name through Scenes.Get. Printed
 * captures what the game logs, so side effects such as opened addresses are asserted as text.
 * MakeSave and VisitTitle set up later title visits, and the tutorial save file under m_dataPath
 * carries completed tutorials from one visit to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dungeon;
using QuareVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The title's tutorials, unlock purchase, game services, rating and studio site (J6, J8-J11, J24).
	/// </summary>
	public class TitleJobTests : GameTest
	{
		static TitleScene Title => Object.FindObjectOfType<TitleScene>();
		static TutorialPopupModel Tutorial => Scenes.Get<TutorialPopupModel>(Object.FindObjectOfType<TutorialModel>(), "m_tutorialPopup");
		/// <summary>
		/// Null stands for "no tutorial popup showing", which is what the Assert.Null checks below
		/// rely on.
		/// </summary>
		static string TutorialText => Tutorial.isActive ? Scenes.Get<Text>(Tutorial, "m_text").text : null;

		static void StartAtTitle()
		{
			StartGame();
			// Waiting for both conditions lets the tutorial popup the title opens be in place
			// before any assert reads it.
			RunUntil(() => TitleScene.initialized && !InterfaceStack.inTransition);
		}

		/// <summary>Comes to the title again, as from the intro.</summary>
		static void VisitTitle()
		{
			// Replacing the scene reloads the title, so its tutorial checks run again against the
			// current save state.
			InterfaceStack.ReplaceScene("Title");
			RunUntil(() => !InterfaceStack.inTransition);
		}

		/// <summary>A character in slot 0, as the character scene makes it; above level 1 it has graduated.</summary>
		static void MakeSave(int level)
		{
			// MakeSave(2) in the tutorial-order test gives a graduated character, which brings on
			// the later title tutorials.
			Master.instance.CreateGameSave(0, "Ann", level, LineageData.GetLineages(LineageData.Scope.PLAYER)[0],
				VocationData.GetVocations()[0], BipedModel.Sex.FEMALE, BipedModel.Hand.RIGHT, 0);
			Master.instance.WriteGameSave();
		}

		/// <summary>The lines the game prints while action runs.</summary>
		static List<string> Printed(Action action)
		{
			List<string> lines = new List<string>();
			// The previous hook is kept and put back in finally, so an action that throws doesn't
			// leave later output going into this list.
			Action<string> log = EngineHost.log;
			EngineHost.log = lines.Add;
			try
			{
				action();
			}
			finally
			{
				EngineHost.log = log;
			}
			return lines;
		}

		[Fact]
		public void TheFirstTitleShowsTheNewCharacterTutorialStepByStepOnlyOnce()
		{
			StartAtTitle();
			Assert.StartsWith("Welcome", TutorialText);
			Tutorial.OnNextButton();
			Assert.StartsWith("Tap Create", TutorialText);
			Tutorial.OnNextButton();
			EngineHost.Frame();
			Assert.Null(TutorialText);
			Assert.False(InterfaceStack.tutorialInProgress);
			// A finished tutorial is recorded in the save file as an empty element named after it.
			Assert.Contains("<NewCharacter />", File.ReadAllText(Path.Combine(m_dataPath, TutorialSave.FILE_NAME)));

			// The second visit shows nothing because the first tutorial is now recorded as
			// completed.
			VisitTitle();
			Assert.Null(TutorialText);
		}

		[Fact]
		public void TheTitleTutorialsComeInTurnAndSkipEndsOne()
		{
			StartAtTitle();
			Tutorial.OnSkipButton();
			Assert.Null(TutorialText);
			MakeSave(2);
			// Each visit shows the next tutorial in this order, and skipping it ends that one, so
			// after the last skip no tutorial is left.
			foreach (string first in new[] { "Please rate", "Tap a character", "Tap Delete", "Leaderboards" })
			{
				VisitTitle();
				Assert.StartsWith(first, TutorialText);
				Tutorial.OnSkipButton();
				Assert.Null(TutorialText);
			}
			VisitTitle();
			Assert.Null(TutorialText);
		}

		[Fact]
		public void AStartedTutorialSaysSoAndOneStartedOnAnotherEndKeepsItsOwnExit()
		{
			StartAtTitle();
			int exits = 0;
			// Skipping RateUs runs its exit, which starts GameServices (the "Leaderboards" text);
			// skipping that runs only the inner exit, so exits ends at 1.
			Assert.True(TutorialDataModel.StartTutorial("RateUs", () => TutorialDataModel.StartTutorial("GameServices", () => exits++)));
			Tutorial.OnSkipButton();
			Assert.StartsWith("Leaderboards", TutorialText);
			Tutorial.OnSkipButton();
			Assert.Equal(1, exits);
		}

		[Fact]
		public void DisableStopsTheTutorialsThatWouldFollow()
		{
			StartAtTitle();
			Tutorial.OnDisableButton();
			Assert.Null(TutorialText);
			Assert.Equal(1, PlayerPrefs.GetInt("TutorialDisbale"));
			MakeSave(0);
			VisitTitle();
			Assert.Null(TutorialText);
			// Disabled tutorials are suppressed rather than marked completed.
			Assert.False(TutorialSave.CheckCompleted("ReplayCharacter"));
		}

		[Fact]
		public void TheUnpaidUnlockFailsAndStaysATrialWhileATestPaidOneUnlocks()
		{
			StartAtTitle();
			TitleScene title = Title;
			PopupTwoModel offer = Scenes.Get<PopupTwoModel>(title, "m_warningPopup");
			PopupOneModel answer = Scenes.Get<PopupOneModel>(title, "m_connectPopup");
			GameObject buy = Scenes.Get<InputButton>(title, "m_trialsBuyInput").gameObject;

			// Without a purchase the plug-in reports failure, so the app stays locked and the buy
			// button stays visible.
			title.ButtonUnlockApp();
			Assert.Contains("$2.99", Scenes.Get<Text>(offer, "m_detailText").text);
			offer.ButtonOptionOne();
			Assert.Contains("could not be completed", Scenes.Get<Text>(answer, "m_detailText").text);
			Assert.False(Master.instance.appUnlocked);
			Assert.True(buy.activeSelf);
			answer.ButtonOptionOne();

			// The test hook marks the product as bought, so the same flow now unlocks and hides
			// the button.
			UM_InAppPurchaseManager.Instance.SetPurchasedForTest("unlock_app");
			title.ButtonUnlockApp();
			offer.ButtonOptionOne();
			Assert.Equal("You have unlocked the full version!", Scenes.Get<Text>(answer, "m_detailText").text);
			Assert.True(Master.instance.appUnlocked);
			Assert.False(buy.activeSelf);
		}

		[Fact]
		public void LeaderboardsAndAchievementsShowOnceConnected()
		{
			StartAtTitle();
			Assert.Contains("Leaderboards: 0", Printed(Title.ButtonLeaderboards));

			// The player is not signed in: the plug-in starts afresh.
			Object.DestroyImmediate(UM_GameServiceManager.Instance.gameObject);
			PopupOneModel connect = Scenes.Get<PopupOneModel>(Title, "m_connectPopup");
			Title.ButtonAchievements();
			Assert.Equal("Disconnected!", connect.heading);
			// Confirming the connect popup connects the services and then shows the achievements.
			Assert.Contains("Achievements: 0", Printed(connect.ButtonOptionOne));
			Assert.True(Master.instance.gameServicesConnected);
		}

		[Fact]
		public void RateAndTheStudioSiteOpenTheirAddresses()
		{
			StartAtTitle();
			// Comparing against a one-item array also checks that nothing else was logged.
			Assert.Equal(new[] { "OpenURL: market://details?id=com.example.academytrial" }, Printed(Title.ButtonRateApp));
			Assert.Equal(new[] { "OpenURL: http://studio.example" }, Printed(Title.ButtonRenvaLor));
		}

		[Fact]
		public void TheRatePromptComesAtZeroAndStoresItsAnswer()
		{
			const string PROMPT = "Like this game?: Please rate it to help support further updates!";
			// A current-version save with NewCharacter completed keeps the first-visit tutorial
			// from covering the prompt.
			File.WriteAllText(Path.Combine(m_dataPath, TutorialSave.FILE_NAME), "<tutorials version=\"2\"><completed><NewCharacter /></completed></tutorials>");
			Assert.DoesNotContain(PROMPT, Printed(StartAtTitle));
			PlayerPrefs.SetInt("RateGameDelay", 0);
			Assert.Contains(PROMPT, Printed(VisitTitle));
			// Showing the prompt resets the stored delay to 20, so the following visit doesn't
			// prompt.
			Assert.Equal(20, PlayerPrefs.GetInt("RateGameDelay"));
			Assert.DoesNotContain(PROMPT, Printed(VisitTitle));
		}
	}
}
