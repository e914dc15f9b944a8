using System.IO;
using System.Linq;
using Dungeon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The map's jobs: continue, arrival, travel and entering a dungeon.
	/// </summary>
	public class MapTests : GameTest
	{
		static string Scene => SceneManager.GetActiveScene().name;

		/// <summary>
		/// Starts the game with a Fighter of that level in slot 0, written before the logo loads
		/// the saves, then plays it from the title and waits for its map.
		/// </summary>
		internal static GameSave PlaySlot0(int level, int gold, System.Action<GameSave> change = null)
		{
			StartGame();
			Master.instance.CreateGameSave(0, "Ann", level, LineageData.GetLineages(LineageData.Scope.PLAYER)[0],
				VocationData.GetVocation("Fighter"), BipedModel.Sex.FEMALE, BipedModel.Hand.RIGHT, gold);
			GameSave save = Master.instance.GetGameSave(0);
			change?.Invoke(save);
			Master.instance.WriteGameSave();
			RunUntil(() => Scene == "Title" && !QuareVia.InterfaceStack.inTransition);
			Object.FindObjectsOfType(typeof(SaveModel)).Cast<SaveModel>().First(s => Scenes.Get<int>(s, "m_saveSlot") == 0).OnPlayButton();
			RunUntil(() => Object.FindObjectOfType<MapScene>() != null && !QuareVia.InterfaceStack.inTransition);
			return Master.instance.GetGameSave(0);
		}

		string SaveFile => File.ReadAllText(Path.Combine(m_dataPath, "save_0.txt"));

		[Fact]
		public void PlayOnAFilledSlotOpensTheAcademyAndWritesItAsTheLastMap()
		{
			PlaySlot0(0, 0, save => save.lastMap = "Map");

			Assert.Equal("Academy", Scene);
			Assert.Contains("lastMap=\"Academy\"", SaveFile);
		}
	}
}
