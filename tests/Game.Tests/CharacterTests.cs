/*
 * Each test starts the game and drives the title's save slots through real scene loads. A slot is
 * found by its SaveModel's m_saveSlot field, and after each press the test waits until the
 * expected scene is active and InterfaceStack has left its transition. Results are checked twice:
 * in the save_N.txt file under m_dataPath, and in the slot's Text fields, where a disabled Text
 * reads as null. Private fields are reached by passing their names as strings to Scenes.Get, so
 * renaming such a field in the game breaks these tests.
 */
using System.IO;
using System.Linq;
using Dungeon;
using QuareVia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The title's save slot jobs: create a character in an empty slot, delete a filled one.
	/// </summary>
	public class CharacterTests : GameTest
	{
		static void Settle(string scene)
		{
			// Both conditions are needed. The scene name alone does not show whether
			// InterfaceStack has finished its transition, and the tests wait that out before
			// pressing anything.
			RunUntil(() => SceneManager.GetActiveScene().name == scene && !InterfaceStack.inTransition);
		}

		static SaveModel Slot(int slot)
		{
			// First throws when no SaveModel in the loaded scene has that slot number, so a
			// missing slot fails the test here.
			return Object.FindObjectsOfType(typeof(SaveModel)).Cast<SaveModel>().First(s => Scenes.Get<int>(s, "m_saveSlot") == slot);
		}

		static string SlotText(int slot, string text)
		{
			Text shown = Scenes.Get<Text>(Slot(slot), text);
			// A disabled Text counts as nothing shown, so an empty slot reads as null and not as
			// any string the Text still holds.
			return shown.enabled ? shown.text : null;
		}

		string SaveFile(int slot)
		{
			return Path.Combine(m_dataPath, "save_" + slot + ".txt");
		}

		/// <summary>Presses Create on the slot and waits for the character scene.</summary>
		static CharacterScene Create(int slot)
		{
			Settle("Title");
			Slot(slot).OnActionButton();
			Settle("Character");
			return Object.FindObjectOfType<CharacterScene>();
		}

		[Fact]
		public void CreatingANamedWizardWritesItsSaveAndTheTitleListsIt()
		{
			StartGame();
			CharacterScene scene = Create(1);
			// Selects by the position of "Wizard" in VocationData's list; FindIndex gives -1 if no
			// vocation has that name.
			Scenes.Get<CharacteristicListModel>(scene, "m_vocationList").SetSelectedIndex(VocationData.GetVocations().FindIndex(v => v.name == "Wizard"));
			scene.InputName("Merlin");
			scene.ButtonAccept();
			Settle("Academy");

			string save = File.ReadAllText(SaveFile(1));
			Assert.Contains("name=\"Merlin\"", save);
			Assert.Contains("vocation=\"Wizard\"", save);
			// The back key pops the map to the title.
			InterfaceStack.PopScene();
			Settle("Title");
			Assert.Equal("Merlin", SlotText(1, "m_nameText"));
			Assert.Equal("Wizard", SlotText(1, "m_vocationText"));
		}

		[Fact]
		public void BackWritesNoSaveAndAnEmptyNameTakesTheFallback()
		{
			StartGame();
			// Reaches the exit model through two private fields, the scene's heading model and
			// then its exit model, and presses exit. Leaving this way must write no save.
			Scenes.Get<SceneExitModel>(Scenes.Get<SceneHeadingModel>(Create(2), "m_headingModel"), "m_exitModel").ButtonExit();
			Settle("Title");
			Assert.False(File.Exists(SaveFile(2)));
			Assert.Null(SlotText(2, "m_nameText"));

			// Accepting without InputName leaves the name empty, and the save is expected to hold
			// the fallback name checked below.
			Create(2).ButtonAccept();
			Settle("Academy");
			Assert.Contains("name=\"Hobart the Loser\"", File.ReadAllText(SaveFile(2)));
		}

		[Fact]
		public void DeleteAsksAndOnlyConfirmingRemovesTheSave()
		{
			StartGame();
			// Writes slot 0 directly through Master, not through the character scene, so the title
			// opens with a filled slot.
			Master.instance.CreateGameSave(0, "Ann", 0, LineageData.GetLineages(LineageData.Scope.PLAYER)[0],
				VocationData.GetVocation("Fighter"), BipedModel.Sex.FEMALE, BipedModel.Hand.RIGHT, 0);
			Master.instance.WriteGameSave();
			Settle("Title");
			PopupTwoModel popup = Scenes.Get<PopupTwoModel>(Object.FindObjectOfType<TitleScene>(), "m_warningPopup");

			// On a filled slot the action button opens the warning popup instead of the character
			// scene. Option two is the refusal and must leave both the file and the shown name in
			// place.
			Slot(0).OnActionButton();
			popup.ButtonOptionTwo();
			Assert.True(File.Exists(SaveFile(0)));
			Assert.Equal("Ann", SlotText(0, "m_nameText"));

			Slot(0).OnActionButton();
			// Option one confirms the delete: the file goes, the name Text is disabled, and the
			// action label reads Create again.
			popup.ButtonOptionOne();
			Assert.False(File.Exists(SaveFile(0)));
			Assert.Null(SlotText(0, "m_nameText"));
			Assert.Equal("Create", SlotText(0, "m_actionText"));
		}
	}
}
