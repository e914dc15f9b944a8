/*
 * Registers a root scene holding only an InterfaceStack with a 0.1 second fade, plus three bare
 * scenes. It then checks that replace, push and pop each settle on the expected active scene, and
 * that popping the last scene requests a quit and leaves the stack uninitialized.
 */
using QuareVia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class InterfaceStackTests : GameTest
	{
		static void RegisterScenes()
		{
			EngineHost.RegisterScene("Root", () => Scenes.Make<InterfaceStack>(null, "InterfaceStack", "m_fadeDuration", 0.1f));
			foreach (string name in new[] { "One", "Two", "Three" })
			{
				EngineHost.RegisterScene(name, () => Scenes.Make<SceneModel>(null, "SceneModel"));
			}
		}

		static void Settle(string scene)
		{
			EngineHost.RunFrames(20);
			Assert.False(InterfaceStack.inTransition);
			Assert.Equal(scene, SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void PushReplaceAndPopEndOnTheRightSceneAndPoppingTheLastQuits()
		{
			RegisterScenes();
			EngineHost.LoadScene("Root");
			EngineHost.Frame();
			// Replace swaps the top entry without growing the stack, so after Three replaces Two a
			// single pop returns to One.
			InterfaceStack.ReplaceScene("One");
			Settle("One");
			InterfaceStack.PushScene("Two");
			Settle("Two");
			InterfaceStack.ReplaceScene("Three");
			Settle("Three");
			InterfaceStack.PopScene();
			Settle("One");
			Assert.False(EngineHost.quitRequested);
			InterfaceStack.PopScene();
			EngineHost.RunFrames(20);
			Assert.True(EngineHost.quitRequested);
			Assert.False(InterfaceStack.initialized);
		}
	}
}
