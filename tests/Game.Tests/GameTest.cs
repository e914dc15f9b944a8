using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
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
			ResetStatics(typeof(Dungeon.Master).Assembly, typeof(UM_InAppPurchaseManager).Assembly);
		}

		static Dictionary<FieldInfo, object> s_initialStatics;

		/// <summary>
		/// The game keeps its loaded data and singletons in statics for the whole process, as a player
		/// starts once; each test starts the game anew, so the statics of the game and of the
		/// plug-ins (not the engine's, which EngineHost.Reset clears) go back to their first values:
		/// collections are emptied in place, arrays copied back, the rest set again.
		/// </summary>
		static void ResetStatics(params Assembly[] assemblies)
		{
			if (s_initialStatics == null)
			{
				s_initialStatics = new Dictionary<FieldInfo, object>();
				foreach (Assembly assembly in assemblies)
				{
					foreach (Type type in assembly.GetTypes())
					{
						if (type.ContainsGenericParameters || (type.Namespace ?? "").StartsWith("UnityEngine"))
						{
							continue;
						}
						RuntimeHelpers.RunClassConstructor(type.TypeHandle);
						foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (!field.IsLiteral)
							{
								object value = field.GetValue(null);
								s_initialStatics[field] = value is Array array ? array.Clone() : value;
							}
						}
					}
				}
				return;
			}
			foreach (KeyValuePair<FieldInfo, object> initial in s_initialStatics)
			{
				object value = initial.Key.GetValue(null);
				if (initial.Value is Array array && value is Array current && current.Length == array.Length)
				{
					Array.Copy(array, current, array.Length);
				}
				else if (value != null && value == initial.Value && value.GetType().GetMethod("Clear", Type.EmptyTypes) != null)
				{
					value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(value, null);
				}
				else if (!initial.Key.IsInitOnly)
				{
					initial.Key.SetValue(null, initial.Value);
				}
			}
		}

		public void Dispose()
		{
			EngineHost.Reset();
			Directory.Delete(m_dataPath, true);
		}

		/// <summary>Loads the first scene through the start's builders and waits for start-up.</summary>
		protected static void StartGame()
		{
			Scenes.RegisterAll();
			EngineHost.LoadScene("Startup");
			RunUntil(() => Dungeon.Master.initialized);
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
