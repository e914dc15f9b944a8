/*
 * Covers the in-dungeon summary, where gear and ready slots are changed through a chooser, and the
 * monster folio reached from the title. Press follows each UI press with two frames. Choose opens
 * the chooser from a slot and presses one row, leaving acceptance to the caller. The first test
 * checks that choices reach the inventory and then, after leaving the dungeon, the save. The folio
 * tests check that a fight records the rat in folio.txt and that the folio scene still starts with
 * no list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dungeon;
using QuareVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SummaryTests : GameTest
	{
		static SummaryModel Summary => DungeonTests.Part<SummaryModel>("m_summaryModel");
		static ChooserModel Chooser => DungeonTests.Part<ChooserModel>("m_chooserModel");
		static PopupOneModel Confirm => Scenes.Get<PopupOneModel>(Summary, "m_confirmPopup");

		/// <summary>A press, then a couple of frames.</summary>
		static void Press(System.Action press)
		{
			press();
			// The frames run after each press so the UI it opened is updated before the next step
			// reads it.
			EngineHost.RunFrames(2);
		}

		/// <summary>Opens the chooser from a summary slot and presses the choice at that row.</summary>
		static void Choose(SlotModel slot, int row)
		{
			Press(slot.OnButton);
			// The row index counts the chooser's slot models in list order, so 1 is the second
			// choice.
			Press(Scenes.Get<List<SlotModel>>(Chooser, "m_slotModels")[row].OnButton);
		}

		[Fact]
		public void TheSummaryEquipsGearAndReadiesSkillsThroughTheChooserAndSavingKeepsThem()
		{
			DungeonTests.EnterAcademy1();
			DungeonTests.OpenEverything();
			Player hero = DungeonTests.Hero;
			// A staff is added beside the sword so the right-hand chooser has a second row.
			hero.inventory.GetSlotChoices(SlotData.Kind.PRIMARY).Add(Plunder.GetByName("Primary", "Staff"));
			Press(DungeonTests.Game.ButtonShowSummary);

			// Gear: the staff replaces the sword in hand.
			Choose(Scenes.Get<SlotModel>(Summary, "m_rightHand"), 1);
			Press(Chooser.ButtonChoiceAccepted);
			Assert.Equal("Staff", hero.inventory.GetSlotSelection(SlotData.Kind.PRIMARY, out _).name);
			// A skill picked as gear is refused, and Guard cannot be taken before level 2.
			Choose(Scenes.Get<SlotModel>(Summary, "m_skillWeak"), 0);
			Press(Chooser.ButtonChoiceAccepted);
			Assert.Equal(("Ready Action", true), (Confirm.heading, Confirm.gameObject.activeInHierarchy));
			Press(Confirm.ButtonOptionOne);
			Choose(Scenes.Get<SlotModel>(Summary, "m_skillStrong"), 0);
			// The accept button is read through its InputButton's private UI button; it stays
			// disabled, and the chooser is closed by its heading's exit.
			Assert.False(Scenes.Get<Button>(Scenes.Get<InputButton>(Chooser, "m_acceptInput"), "m_uiButton").interactable);
			Press(Scenes.Get<PopupHeadingModel>(Chooser, "m_headingModel").ButtonExit);

			// Ready: with Power Strike in slot 0 slot 1 has nothing free; cleared from 0, it readies in 1.
			ReadySlotModels[] ready = Scenes.Get<ReadySlotModels[]>(Summary, "m_readyModels");
			Press(ready[1].slotModel.OnButton);
			Assert.Equal(("No Free Actions", true), (Confirm.heading, Confirm.gameObject.activeInHierarchy));
			Press(Confirm.ButtonOptionOne);
			// Row 1 of slot 0's chooser leaves that slot empty, which frees Power Strike to be
			// taken at row 0 for slot 1.
			Choose(ready[0].slotModel, 1);
			Press(Chooser.ButtonChoiceAccepted);
			Choose(ready[1].slotModel, 0);
			Press(Chooser.ButtonChoiceAccepted);
			Assert.Null(hero.inventory.GetReadySlot(0).plunder);
			Assert.Equal("PowerStrike", hero.inventory.GetReadySlot(1).plunder.name);
			// Auto-use: refused on the empty slot, taken on Power Strike.
			Press(() => ready[0].checkModel.OnValueChanged(true));
			Press(() => ready[1].checkModel.OnValueChanged(true));
			Assert.Equal((false, true), (hero.inventory.GetReadySlot(0).autoUse, hero.inventory.GetReadySlot(1).autoUse));

			Press(Scenes.Get<PopupHeadingModel>(Summary, "m_headingModel").ButtonExit);
			Press(DungeonTests.Game.ButtonExit);
			// Confirming the exit popup ends the dungeon and writes the save before the Result
			// scene.
			DungeonTests.Part<PopupOneModel>("m_exitPopup").ButtonOptionOne();
			RunUntil(() => MapTests.Scene == "Result" && !InterfaceStack.inTransition);
			string save = DungeonTests.Save;
			// The staff's entry comes before the sword's, matching its place first among the
			// primary choices.
			Assert.True(save.IndexOf("variant=\"Staff\"") < save.IndexOf("variant=\"Sword\""));
			// The regex requires the empty ready slot with auto off, followed by the Power Strike
			// slot with auto on.
			Assert.Matches("<readied>\\s*<ready [^>]*auto=\"False\" />\\s*<ready [^>]*auto=\"True\">\\s*<plunder [^>]*variant=\"PowerStrike\"", save);
		}

		[Fact]
		public void TheMonsterFolioListsTheMonstersSeenAfterAFightAndShowsTheirDetails()
		{
			string folio = Path.Combine(Application.persistentDataPath, "folio.txt");
			DungeonTests.EnterAcademy1();
			// folio.txt does not exist on entry; it is written only after the dungeon is left.
			Assert.False(File.Exists(folio));
			DungeonTests.OpenEverything();
			Press(DungeonTests.Game.ButtonExit);
			DungeonTests.Part<PopupOneModel>("m_exitPopup").ButtonOptionOne();
			RunUntil(() => MapTests.Scene == "Result" && !InterfaceStack.inTransition);
			Assert.Contains("Rat", File.ReadAllText(folio));
			Object.FindObjectOfType<ResultScene>().ButtonDone();
			MapTests.Settle();
			// Done and one pop of the interface stack lead back to the Title.
			InterfaceStack.PopScene();
			MapTests.Settle();
			Object.FindObjectOfType<TitleScene>().ButtonMonsterFolio();
			MapTests.Settle();

			// The rat is seen; the slime, rare and never met, is hidden.
			MonsterItemModel[] rows = Object.FindObjectsOfType(typeof(MonsterItemModel)).Cast<MonsterItemModel>().Where(row => row.gameObject.activeInHierarchy).ToArray();
			string[] labels = rows.Select(row => Text(row, "m_displayName") + " " + Text(row, "m_itemLabel")).ToArray();
			// Labels join name and status, and the rare monster never met shows only UNKNOWN NAME
			// Rare.
			Assert.Equal((true, true), (labels.Contains("Rat Seen"), labels.Contains("UNKNOWN NAME Rare")));
			SlotDetailModel detail = Scenes.Get<SlotDetailModel>(Object.FindObjectOfType<MonsterScene>(), "m_detailModel");
			rows[System.Array.IndexOf(labels, "Rat Seen")].OnItemButton();
			// One rat killed gives Victories 1 in the detail text.
			Assert.Contains("Victories: <color=#00FFFFFF>1</color>", Text(detail, "m_text"));
			rows[System.Array.IndexOf(labels, "UNKNOWN NAME Rare")].OnItemButton();
			Assert.Contains("No information", Text(detail, "m_text"));

			Object.FindObjectOfType<SceneExitModel>().ButtonExit();
			MapTests.Settle();
			Assert.Equal("Title", MapTests.Scene);
		}

		[Fact]
		public void TheMonsterFolioOpensWithoutAList()
		{
			StartGame();
			RunUntil(() => MapTests.Scene == "Title" && !InterfaceStack.inTransition);
			// The registered loader builds the folio as usual and then nulls its m_list field, so
			// the scene starts without a list.
			EngineHost.RegisterScene("Monster", () => { Scenes.MonsterFolio(); Scenes.Set(Object.FindObjectOfType<MonsterScene>(), "m_list", null); });
			Object.FindObjectOfType<TitleScene>().ButtonMonsterFolio();
			MapTests.Settle();
			// The start ran to its end: nothing selected, the empty list scrolled to the top.
			Assert.Equal(1f, Scenes.Get<Scrollbar>(Object.FindObjectOfType<MonsterScene>(), "m_itemScrollbar").value);
		}

		/// <summary>
		/// Reads the text of a private Text field on any component.
		/// </summary>
		static string Text(Component part, string field) => Scenes.Get<Text>(part, field).text;
	}
}
