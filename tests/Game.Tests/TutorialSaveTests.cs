/*
 * Checks that the tutorial save survives a round trip: AddComplete writes the file, LoadSaveFile
 * reads it back, and a file marked with an older version loads with nothing completed.
 */
using System.IO;
using QuareVia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TutorialSaveTests : GameTest
	{
		[Fact]
		public void CompletedTutorialsAreWrittenAndReadBack()
		{
			TutorialSave.LoadSaveFile();
			Assert.False(TutorialSave.CheckCompleted("NewCharacter"));
			TutorialSave.AddComplete("NewCharacter");
			string file = Path.Combine(m_dataPath, TutorialSave.FILE_NAME);
			Assert.Contains("<NewCharacter />", File.ReadAllText(file));

			TutorialSave.LoadSaveFile();
			Assert.True(TutorialSave.CheckCompleted("NewCharacter"));
			Assert.False(TutorialSave.CheckCompleted("DeleteCharacter"));
		}

		[Fact]
		public void AnOlderVersionIsRejected()
		{
			// Version 1 is below what the loader accepts, so the listed NewCharacter entry is
			// ignored.
			File.WriteAllText(Path.Combine(m_dataPath, TutorialSave.FILE_NAME),
				"<tutorials version=\"1\"><completed><NewCharacter /></completed></tutorials>");
			TutorialSave.LoadSaveFile();
			Assert.False(TutorialSave.CheckCompleted("NewCharacter"));
		}
	}
}
