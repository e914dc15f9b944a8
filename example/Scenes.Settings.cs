using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using Dungeon;

public static partial class Scenes
{
	/// <summary>
	/// The settings pushed from the title: warning and volume sliders (a slider's 0..1 range as
	/// saved; the mixers they set are Master's), reset tutorials, credits.
	/// </summary>
	public static void Setting()
	{
		Make<SettingScene>(null, "SettingScene", "m_creditScene", "Credits");
	}

	/// <summary>
	/// The credits pushed from the settings: no scene class, only the scene model and its heading,
	/// whose exit pops back.
	/// </summary>
	public static void Credits()
	{
		GameObject credits = new GameObject("CreditsScene");
		Add<SceneModel>(credits);
		Get<Text>(Make<SceneHeadingModel>(credits.transform, "Heading"), "m_headingText").text = "Credits";
	}
}
