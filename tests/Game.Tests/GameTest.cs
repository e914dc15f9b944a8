using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Base of every test: a fresh engine world and a fresh temporary persistent data folder.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string m_dataPath;

		protected GameTest()
		{
			m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_dataPath);
			EngineHost.persistentDataPath = m_dataPath;
			EngineHost.Reset();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			Directory.Delete(m_dataPath, true);
		}

		/// <summary>Runs frames until the condition holds, failing after the limit.</summary>
		protected static void RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames && !condition(); ++i)
			{
				EngineHost.Frame();
			}
			Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
		}
	}
}
