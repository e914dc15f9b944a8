/*
 * Checks the level-up and defeat flows in the first academy dungeon, reusing DungeonTests'
 * helpers. KillWith enters once to create the save and abandons it, sets the saved experience on
 * the academy map, and enters again. It then kills the single monster and waits for the level-up
 * popup. BeDefeated opens the door and keeps stepping near the rat without attacking until the
 * defeat popup shows. The facts check level, hit points, popup texts, the tutorial that follows,
 * the save file and the folio.
 */
using System.IO;
using System.Linq;
using Dungeon;
using QuareVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.DungeonTests;

namespace Game.Tests
{
	/// <summary>Level up (J37) and defeat (J41) in the first academy dungeon.</summary>
	public class GrowthTests : GameTest
	{
		/// <summary>
		/// The tutorial popup is reached through the one TutorialModel in the scene.
		/// </summary>
		static TutorialPopupModel Tutorial => Scenes.Get<TutorialPopupModel>(Object.FindObjectOfType<TutorialModel>(), "m_tutorialPopup");

		/// <summary>Into the first academy dungeon, abandoned, the saved character given the experience, and in again; then the rat is killed.</summary>
		static LevelUpModel KillWith(int experience)
		{
			EnterAcademy1();
			GameScene.instance.ButtonExit();
			EngineHost.RunFrames(2);
			Part<PopupOneModel>("m_exitPopup").ButtonOptionOne();
			RunUntil(() => Scene == "Academy" && !InterfaceStack.inTransition);
			// The experience is set on the in-memory player save between visits, so the second
			// entry starts from it.
			Master.instance.GetPlayerSave().experience = experience;
			Scenes.Get<DungeonView>(Object.FindObjectsOfType(typeof(DungeonModel)).First(model => model.name == "Academy1"), "m_view").OnButton();
			RunUntil(() => Scene == "Game" && GameScene.levelInitialized && Hero != null && !InterfaceStack.inTransition);
			Door door = Doors[0];
			WalkTo(cell => cell.SquareDistanceTo(door.mapPosition) <= 1);
			Action();
			Fight();
			LevelUpModel levelUp = Part<LevelUpModel>("m_levelUpModel");
			RunUntil(() => levelUp.gameObject.activeSelf);
			return levelUp;
		}

		[Fact]
		public void AKillPastTheCurveRaisesTheLevelHealsAndShowsThePopupWithItsSkillsTutorial()
		{
			// 10 short of level 2: the monster's 10 or 20 make it.
			LevelUpModel levelUp = KillWith(VocationData.GetExperienceFromLevel(2, out _) - 10);
			Assert.Equal(2, Hero.level);
			// Maximum hit points equal the health trait times the master's hit point scale, and
			// the level-up heals to that maximum.
			Assert.Equal(Hero.GetAttributes().GetTrait(TraitInfo.Kind.HEALTH) * Master.instance.hitPointScale, Hero.hitPointsMax);
			Assert.Equal(Hero.hitPointsMax, Hero.hitPoints);
			Assert.Equal("Level 2", levelUp.heading);
			// Guard, the fighter's strong skill, unlocks at level 2.
			Assert.Equal("Guard", Scenes.Get<Text>(levelUp, "m_skillName").text);
			levelUp.ButtonOptionOne();
			EngineHost.RunFrames(2);
			Assert.False(levelUp.gameObject.activeSelf);
			Assert.Equal("New strong skills are readied from the summary.", Scenes.Get<Text>(Tutorial, "m_text").text);
		}

		[Fact]
		public void WithoutANewSkillViewSkillsStaysAndAtLevelTenExperienceStops()
		{
			// Ten short of level 1, so the kill reaches level 1, which brings no new skill.
			LevelUpModel levelUp = KillWith(VocationData.GetExperienceFromLevel(1, out _) - 10);
			Assert.Equal("Level 1", levelUp.heading);
			Assert.Equal("No New Skill", Scenes.Get<Text>(levelUp, "m_skillName").text);
			levelUp.ButtonOptionOne();
			EngineHost.RunFrames(2);
			// Without a new skill, option one leaves the popup open and starts no tutorial; only
			// the heading's exit closes it.
			Assert.True(levelUp.gameObject.activeSelf);
			Assert.False(InterfaceStack.tutorialInProgress);
			Scenes.Get<PopupHeadingModel>(levelUp, "m_headingModel").ButtonExit();
			EngineHost.RunFrames(2);

			// Adding the whole level 10 total passes the top of the curve from any lower amount.
			GameScene.instance.AddExperience(VocationData.GetExperienceFromLevel(10, out _));
			RunUntil(() => levelUp.gameObject.activeSelf);
			Assert.Equal("Level 10", levelUp.heading);
			Assert.True(Scenes.Get<Text>(levelUp, "m_maxLevel").enabled);
			int experience = Hero.experience;
			// At level 10 further experience is ignored.
			GameScene.instance.AddExperience(10);
			Assert.Equal(experience, Hero.experience);
		}

		/// <summary>Opens the door and never strikes back: steps round the rat, which bites, until health and potions are gone.</summary>
		static DefeatModel BeDefeated()
		{
			Monster rat = Assert.Single(Monster.monsters);
			Door door = Doors[0];
			WalkTo(cell => cell.SquareDistanceTo(door.mapPosition) <= 1);
			Action();
			DefeatModel defeat = Part<DefeatModel>("m_defeatModel");
			for (int i = 0; i < 1000 && !defeat.gameObject.activeSelf; ++i)
			{
				Int2 at = Hero.mapPosition;
				// Each move goes to another open cell within 2 of the rat, never the current cell
				// or the rat's cell. The hero keeps moving beside the rat without pressing action.
				WalkTo(cell => cell != at && cell != rat.mapPosition && cell.SquareDistanceTo(rat.mapPosition) <= 2, 1);
			}
			// Defeat comes only after both the hit points and every potion use are spent.
			Assert.Equal(0, Hero.hitPoints);
			Assert.Equal(0, Hero.inventory.potion.uses);
			Assert.Equal(1, Master.instance.GetFolioMonster(Scenes.Get<MonsterInterface>(rat, "m_monsterInterface")).allDefeats);
			return defeat;
		}

		[Fact]
		public void DefeatedTheHeroReturnsToTheMapAsBeforeEnteringAndTheFolioKeepsTheDefeat()
		{
			EnterAcademy1();
			string before = DungeonTests.Save;
			DefeatModel defeat = BeDefeated();
			Assert.Equal("Defeated!", defeat.heading);
			Scenes.Get<PopupHeadingModel>(defeat, "m_headingModel").ButtonExit();
			RunUntil(() => Scene == "Academy" && !InterfaceStack.inTransition);
			// Defeat leaves the save file as it was before entering; only the folio records the
			// loss.
			Assert.Equal(before, DungeonTests.Save);
			Assert.Contains("defeats=\"1\"", File.ReadAllText(Path.Combine(m_dataPath, "folio.txt")));
		}

		[Fact]
		public void DefeatedTheHeroMayGoToTheStoreInstead()
		{
			EnterAcademy1();
			// Option one of the defeat popup leads to the store scene.
			BeDefeated().ButtonOptionOne();
			RunUntil(() => Scene == "Store" && !InterfaceStack.inTransition);
		}
	}
}
