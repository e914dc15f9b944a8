/*
 * Starts the game from scratch and checks what start-up provides: every data kind is loaded, the
 * intro reaches the title by itself or on a skip, and the title shows four empty save slots. The
 * last test checks that a back button created in one scene is still handled in the next.
 */
using Dungeon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class StartTests : GameTest
	{
		static string Scene => SceneManager.GetActiveScene().name;

		[Fact]
		public void StartUpLoadsEveryDataKindAndReachesTheTitle()
		{
			StartGame();
			// Vocations come back in this order, fighter first.
			Assert.Equal(new[] { "Fighter", "Wizard" }, VocationData.GetVocations().ConvertAll(v => v.name).ToArray());
			Assert.NotNull(TraitInfo.GetInfo(TraitInfo.Kind.HEALTH));
			Assert.NotEmpty(LineageData.GetLineages(LineageData.Scope.PLAYER));
			Assert.NotNull(AspectResist.GetResist(AspectInfo.Kind.FIRE));
			foreach (var (type, variant) in new[] { ("Armor", "Leather"), ("Boot", "Boots"), ("Helmet", "Cap"), ("Key", "DungeonKey"),
				("Potion", "Potion"), ("Primary", "Sword"), ("Ring", "IronRing"), ("Scroll", "FireScroll"), ("Secondary", "ShortBow"),
				("Shield", "Buckler"), ("Treasure", "Purse"), ("SkillAssault", "FireBolt"), ("SkillAspect", "Guard"), ("SkillBoost", "PowerStrike") })
			{
				Assert.NotNull(Plunder.GetByName(type, variant));
			}
			// The intro ends by itself.
			RunUntil(() => Scene == "Intro");
			RunUntil(() => Scene == "Title");
			Object[] slots = Object.FindObjectsOfType(typeof(SaveModel));
			// With no saves on disk, each of the four slots offers Create.
			Assert.Equal(4, slots.Length);
			Assert.All(slots, slot => Assert.Equal("Create", Scenes.Get<UnityEngine.UI.Text>(slot, "m_actionText").text));
		}

		[Fact]
		public void SkippingTheIntroReachesTheTitle()
		{
			StartGame();
			RunUntil(() => IntroScene.initialized && !QuareVia.InterfaceStack.inTransition);
			Object.FindObjectOfType<IntroScene>().ButtonSkip();
			// A skip has no wait condition, so ten fixed frames must be enough to land on Title.
			EngineHost.RunFrames(10);
			Assert.Equal("Title", Scene);
		}

		[Fact]
		public void TheBackButtonMadeInOneSceneLoadsItFromTheOthers()
		{
			StartGame();
			RunUntil(() => Scene == "Intro");
			WP8NativePreviewBackButton.Create();
			EngineHost.ClickGui("Back");
			EngineHost.Frame();
			Assert.True(EngineHost.ConsumeGuiClick("Back"), "no Back button in the scene it was made in");
			RunUntil(() => Scene == "Title");
			// Back pressed on the Title loads the Intro, the scene the button was made in.
			EngineHost.ClickGui("Back");
			EngineHost.RunFrames(2);
			Assert.Equal("Intro", Scene);
		}
	}
}
