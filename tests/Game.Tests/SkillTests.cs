using System.Linq;
using Dungeon;
using QuareVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.DungeonTests;

namespace Game.Tests
{
	public class SkillTests : GameTest
	{
		static MenuModel Menu => Part<MenuModel>("m_menuModel");
		static Piece Target => Scenes.Get<Piece>(Menu, "m_target");
		static ActionButtonModel Ready(int slot) => Scenes.Get<ActionButtonModel[]>(Menu, "m_readyModels")[slot];
		static bool Active(ActionButtonModel button) => Scenes.Get<BoolActive>(button, "m_active") == BoolActive.ACTIVE;
		static string Label(ActionButtonModel button) => Scenes.Get<Text>(button, "m_text").text;
		static float Fill(ActionButtonModel button) => Scenes.Get<Image>(button, "m_icon").fillAmount;

		/// <summary>Runs until the monsters have taken their turn and the player may act.</summary>
		static void PlayersTurn() => RunUntil(() => Scenes.Get<BoolActive>(GameScene.instance, "m_actionInput") == BoolActive.ACTIVE);

		/// <summary>A tap on a menu button other than the main action, on the player's turn.</summary>
		static void Press(ActionButtonModel button)
		{
			PlayersTurn();
			button.ButtonEnter(null);
			button.ButtonDown(null);
			EngineHost.Frame();
			button.ButtonUp(null);
			button.ButtonExit(null);
			PlayersTurn();
		}

		/// <summary>Opens the door and walks on until the monster is the target within the given distance.</summary>
		static Monster Meet(float distance)
		{
			Door door = Doors[0];
			WalkTo(cell => cell.SquareDistanceTo(door.mapPosition) <= 1);
			Action();
			Monster monster = Monster.monsters[0];
			for (int i = 0; i < 30 && (Target != monster || Hero.mapPosition.DistanceTo(monster.mapPosition) > distance); ++i)
			{
				WalkTo(cell => cell.SquareDistanceTo(monster.mapPosition) <= 1, 1);
				PlayersTurn();
			}
			return monster;
		}

		[Fact]
		public void AReadiedSkillStrikesTheMonsterAndThenCoolsDown()
		{
			EnterAcademy1(1);
			Monster monster = Meet(5);
			// The wizard's Fire Bolt in the first ready slot reaches the monster from afar.
			ActionButtonModel bolt = Ready(0);
			Assert.True(Active(bolt));
			Assert.Equal("t3", Label(bolt));
			Press(bolt);
			// Three turns of cooldown: the turn just taken counts down the first.
			Assert.False(Active(bolt));
			Assert.Equal(0.25f, Fill(bolt));
			// Pressed again while it cools down, it takes no turn.
			Press(bolt);
			Assert.Equal(0.25f, Fill(bolt));
			SideStep(monster);
			Assert.Equal(0.5f, Fill(bolt));
		}

		[Fact]
		public void AReadiedScrollSpendsAUse()
		{
			EnterAcademy1(1);
			Meet(5);
			ActionButtonModel button = Ready(1);
			Scroll scroll = (Scroll)Hero.inventory.GetReadySlot(1).plunder;
			Assert.Equal("#3", Label(button));
			Press(button);
			Assert.Equal(2, scroll.uses);
			Assert.Equal("#2", Label(button));
		}

		[Fact]
		public void TheTargetButtonCyclesThroughTheTargetsInView()
		{
			EnterAcademy1();
			Monster monster = Meet(99);
			// Beside a chest with the monster in view: two targets, the monster first.
			Stash stash = Stash.stashes.OrderBy(s => s.mapPosition.SquareDistanceTo(monster.mapPosition)).First();
			for (int i = 0; i < 30 && Hero.mapPosition.SquareDistanceTo(stash.mapPosition) > 2; ++i)
			{
				WalkTo(cell => cell.SquareDistanceTo(stash.mapPosition) <= 2, 1);
			}
			PlayersTurn();
			Assert.Same(monster, Target);
			ActionButtonModel cycle = Scenes.Get<ActionButtonModel>(Menu, "m_targetModel");
			Assert.Equal("2", Label(cycle));
			Press(cycle);
			Assert.Same(stash, Target);
			Assert.Equal(stash.displayName, Scenes.Get<Text>(Part<MapModel>("m_mapModel"), "m_targetName").text);
			Press(cycle);
			Assert.Same(monster, Target);
		}

		[Fact]
		public void ALockedSkillIsRefusedUntilItsLevelThenGuardsTheHero()
		{
			EnterAcademy1();
			SummaryModel summary = Part<SummaryModel>("m_summaryModel");
			SlotModel readySlot = Scenes.Get<ReadySlotModels[]>(summary, "m_readyModels")[1].slotModel;
			PopupHeadingModel close = Scenes.Get<PopupHeadingModel>(summary, "m_headingModel");
			// At level 0 the fighter's Guard (from level 2) is not offered for an empty ready slot.
			GameScene.instance.ButtonShowSummary();
			readySlot.OnButton();
			PopupOneModel popup = Scenes.Get<PopupOneModel>(summary, "m_confirmPopup");
			Assert.Equal("No Free Actions", Scenes.Get<Text>(Scenes.Get<PopupHeadingModel>(popup, "m_headingModel"), "m_headingText").text);
			popup.ButtonOptionOne();
			close.ButtonExit();

			// At level 2 it is offered, readied, and guards the hero, then cools down.
			GameScene.instance.AddExperience(VocationData.GetExperienceFromLevel(2, out int next));
			EngineHost.RunFrames(5);
			Scenes.Get<PopupHeadingModel>(Part<LevelUpModel>("m_levelUpModel"), "m_headingModel").ButtonExit();
			GameScene.instance.ButtonShowSummary();
			readySlot.OnButton();
			Part<ChooserModel>("m_chooserModel").ButtonChoiceAccepted();
			close.ButtonExit();
			Assert.Equal("Guard", Hero.inventory.GetReadySlot(1).plunder.name);
			Press(Ready(1));
			Assert.Contains(Hero.ongoing, ongoing => ongoing.info.name == "Shield");
			Assert.False(Active(Ready(1)));
		}

		/// <summary>A step to an open cell that keeps the monster within reach, so it bites instead of following.</summary>
		static void SideStep(Monster monster)
		{
			Int2[] dirs = { Int2.UP, Int2.DOWN, Int2.LEFT, Int2.RIGHT };
			Step(dirs.Where(dir => (SpriteTile.Tile.GetColliders(Hero.mapPosition + dir) & 8223) == 0 && Hero.mapPosition + dir != monster.mapPosition)
				.OrderBy(dir => (Hero.mapPosition + dir).DistanceTo(monster.mapPosition) <= 1.5f ? 0 : 1).First());
			PlayersTurn();
		}

		[Fact]
		public void APotionIsDrunkWhenAHitWouldLeaveAQuarterOfHealthOrLess()
		{
			EnterAcademy1();
			Monster monster = Meet(1.5f);
			Assert.Equal(3, Hero.inventory.potion.uses);
			int lowest = Hero.hitPoints;
			for (int i = 0; i < 200 && Hero.inventory.potion.uses == 3; ++i)
			{
				lowest = Hero.hitPoints;
				SideStep(monster);
			}
			// Health stayed above a quarter until the bite that drank the potion and healed in full.
			Assert.True(lowest > Hero.hitPointsMax / 4);
			Assert.Equal(2, Hero.inventory.potion.uses);
			Assert.Equal(Hero.hitPointsMax, Hero.hitPoints);
			Assert.Equal("2", Scenes.Get<Text>(Part<HudModel>("m_hudModel"), "m_potionText").text);
		}
	}
}
