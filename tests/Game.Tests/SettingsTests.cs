/*
 * Drives the settings screen from the title and checks its effects. Slider values reach the audio
 * mixers and displays at once, but reach playerprefs.txt only when the screen is left. The
 * tutorial reset goes through a confirm popup, credits are pushed on top of settings, and stored
 * or given values beyond range are clamped. Each test starts the game, waits for Title to settle,
 * opens Setting and reads private fields through Scenes.Get.
 */
using System.IO;
using Dungeon;
using QuareVia;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : GameTest
	{
		static string Scene => SceneManager.GetActiveScene().name;

		/// <summary>
		/// A scene counts as reached only when its name matches and the interface stack is not in a
		/// transition, so the next press lands on a settled scene.
		/// </summary>
		static bool Idle(string scene) => Scene == scene && !InterfaceStack.inTransition;

		/// <summary>Starts the game and presses the title's settings.</summary>
		static SettingScene OpenSettings()
		{
			StartGame();
			RunUntil(() => Idle("Title"));
			Object.FindObjectOfType<SettingsModel>().ButtonSettings();
			RunUntil(() => Idle("Setting"));
			return Object.FindObjectOfType<SettingScene>();
		}

		static void Exit(string back)
		{
			Object.FindObjectOfType<SceneExitModel>().ButtonExit();
			RunUntil(() => Idle(back));
		}

		/// <summary>
		/// Reads the exposed mixer parameter in decibels; the assert fails the test if GetFloat
		/// reports that the mixer has no such parameter.
		/// </summary>
		static float Mixer(string field, string parameter)
		{
			Assert.True(Scenes.Get<AudioMixer>(Master.instance, field).GetFloat(parameter, out float decibels));
			return decibels;
		}

		static string Text(SettingScene settings, string field) => Scenes.Get<Text>(settings, field).text;

		string Prefs => File.ReadAllText(Path.Combine(m_dataPath, "playerprefs.txt"));

		[Fact]
		public void SlidersSetTheVolumesAndWarningsThatLeavingSaves()
		{
			SettingScene settings = OpenSettings();
			settings.SliderUi(0.5f);
			settings.SliderSound(0.2f);
			settings.SliderAmbient(0.3f);
			settings.SliderCombat(0.4f);
			settings.SliderMusic(1.0f);
			settings.SliderPotion(3);
			settings.SliderRepair(7);
			// The expected values fit decibels = 100 × slider − 80: 0.5 gives −30, 0.2 gives −60
			// and 1.0 gives 20.
			Assert.Equal(-30f, Mixer("m_masterMixer", "uiVolume"), 3);
			Assert.Equal(-60f, Mixer("m_effectMixer", "effectVolume"), 3);
			Assert.Equal(-50f, Mixer("m_musicMixer", "ambientVolume"), 3);
			Assert.Equal(-40f, Mixer("m_musicMixer", "combatVolume"), 3);
			Assert.Equal(20f, Mixer("m_musicMixer", "themeVolume"), 3);
			Assert.Equal("3", Text(settings, "m_potionDisplay"));
			// Repair slider 7 shows 35%, five percent a step, and 35 is also the value saved.
			Assert.Equal("35%", Text(settings, "m_repairDisplay"));
			// Nothing is written yet: either the file does not exist or it holds no volume key.
			Assert.False(File.Exists(Path.Combine(m_dataPath, "playerprefs.txt")) && Prefs.Contains("VolumeUi"));

			Exit("Title");
			// Prefs lines are name, type and value separated by tabs. Leaving writes all seven in
			// this order, with 1.0 written as 1.
			Assert.Equal(new[] { "VolumeUi\tfloat\t0.5", "VolumeSound\tfloat\t0.2", "VolumeAmbient\tfloat\t0.3", "VolumeCombat\tfloat\t0.4",
				"VolumeMusic\tfloat\t1", "WarningPotion\tint\t3", "WarningRepair\tint\t35" },
				System.Array.FindAll(Prefs.Split('\n'), line => line.StartsWith("Volume") || line.StartsWith("Warning")));
		}

		[Fact]
		public void ResetTutorialsAsksThenClearsTheCompletedOnes()
		{
			SettingScene settings = OpenSettings();
			string file = Path.Combine(m_dataPath, TutorialSave.FILE_NAME);
			Assert.Contains("<NewCharacter />", File.ReadAllText(file));

			settings.ButtonTutorial();
			PopupTwoModel popup = Object.FindObjectOfType<PopupTwoModel>();
			Assert.Equal("Reset Tutorials", popup.heading);
			// Option two declines, so the completed tutorial stays in the save file.
			popup.ButtonOptionTwo();
			Assert.Contains("<NewCharacter />", File.ReadAllText(file));

			settings.ButtonTutorial();
			popup.ButtonOptionOne();
			Assert.DoesNotContain("NewCharacter", File.ReadAllText(file));
			Assert.False(TutorialSave.CheckCompleted("NewCharacter"));
		}

		[Fact]
		public void CreditsArePushedFromSettingsAndExitPopsBack()
		{
			OpenSettings().ButtonCredit();
			RunUntil(() => Idle("Credits"));
			Assert.Equal("Credits", Scenes.Get<Text>(Object.FindObjectOfType<SceneHeadingModel>(), "m_headingText").text);
			// Credits sit above settings, so the first exit returns to Setting and only the second
			// returns to Title.
			Exit("Setting");
			Exit("Title");
		}

		[Fact]
		public void OutOfRangeWarningsAndVolumesAreClamped()
		{
			// Stored out of range: read back clamped, on the sliders' displays and the mixer.
			File.WriteAllText(Path.Combine(m_dataPath, "playerprefs.txt"), "WarningPotion\tint\t40\nWarningRepair\tint\t90\nVolumeUi\tfloat\t3\n");
			// The prefs file is written before start-up so the screen loads these values: potion
			// 40 shows 16, repair 90 shows 50%, and VolumeUi 3 gives 20 dB, the same as slider 1.
			SettingScene settings = OpenSettings();
			Assert.Equal("16", Text(settings, "m_potionDisplay"));
			Assert.Equal("50%", Text(settings, "m_repairDisplay"));
			Assert.Equal(20f, Mixer("m_masterMixer", "uiVolume"), 3);

			// Given out of range: kept clamped.
			settings.SliderPotion(-2);
			settings.SliderRepair(12);
			settings.SliderSound(-1);
			// PlayerPrefs is read in memory, since nothing has been saved to the file yet. Potion
			// −2 keeps 0, repair 12 (60 percent) keeps 50, and volume −1 keeps 0.
			Assert.Equal(0, PlayerPrefs.GetInt("WarningPotion"));
			Assert.Equal(50, PlayerPrefs.GetInt("WarningRepair"));
			Assert.Equal(0f, PlayerPrefs.GetFloat("VolumeSound"));
			// A potion warning of 0 is shown as OFF rather than as a number.
			Assert.Equal("OFF", Text(settings, "m_potionDisplay"));
		}
	}
}
