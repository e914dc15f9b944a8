using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The engine host's part: loads the first scene, runs frames and turns each input line into a
/// player's touch. Commands: "Type N Member [args]" (N = 0 for a static member; "null" an empty argument), "wait N",
/// "screen", "click Label", "quit".
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		EngineHost.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "run");
		Directory.CreateDirectory(EngineHost.persistentDataPath);
		Scenes.RegisterAll();
		EngineHost.LoadScene("Startup");
		Frames(1);
		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			Console.WriteLine("> " + line);
			try
			{
				if (words[0] == "wait")
				{
					Frames(int.Parse(words[1]));
				}
				else if (words[0] == "screen")
				{
					Console.WriteLine("[" + SceneManager.GetActiveScene().name + "]");
					foreach (GameObject go in EngineHost.liveObjects.OfType<GameObject>().Where(g => g.transform.parent == null))
					{
						Show(go.transform, go.name);
					}
				}
				else if (words[0] == "click")
				{
					// A click that no button took in its frame touched nothing and is dropped.
					string label = line.Trim().Substring(5).Trim();
					EngineHost.ClickGui(label);
					Frames(1);
					if (EngineHost.ConsumeGuiClick(label))
					{
						Console.WriteLine("No button: " + label);
					}
				}
				else
				{
					Touch(words[0], int.Parse(words[1]), words[2], words.Skip(3).ToArray());
					Frames(1);
				}
			}
			catch (Exception ex)
			{
				Exception cause = ex is TargetInvocationException ? ex.InnerException : ex;
				Console.WriteLine("Error: " + cause.GetType().Name + ": " + cause.Message);
			}
		}
		// The player writes the prefs when the application quits.
		PlayerPrefs.Save();
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && !EngineHost.quitRequested; i++)
		{
			EngineHost.Frame();
		}
	}

	/// <summary>
	/// Prints every showing Text under t, in hierarchy order.
	/// </summary>
	static void Show(Transform t, string path)
	{
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled && t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text))
		{
			Console.WriteLine("  Text " + path + ": " + text.text.Replace("\n", "\\n"));
		}
		for (int i = 0; i < t.childCount; i++)
		{
			Show(t.GetChild(i), path + "/" + t.GetChild(i).name);
		}
	}

	/// <summary>
	/// Calls a public method (words after the parameters join the last string one) or sets a public
	/// field or property on the Nth live component named type.
	/// </summary>
	static void Touch(string type, int n, string member, string[] args)
	{
		object target = n == 0 ? null : EngineHost.liveObjects.Where(o => o.GetType().Name == type).ElementAtOrDefault(n - 1)
			?? throw new ArgumentException("no live " + type + " " + n);
		Type t = target?.GetType() ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(x => x.Name == type);
		BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
		foreach (MethodInfo method in t.GetMethods(flags).Where(m => m.Name == member))
		{
			ParameterInfo[] ps = method.GetParameters();
			if (ps.Length == args.Length || (ps.Length > 0 && ps.Length < args.Length && ps[ps.Length - 1].ParameterType == typeof(string)))
			{
				object result = method.Invoke(target, ps.Select((p, i) => Arg(i < ps.Length - 1 ? args[i] : string.Join(" ", args.Skip(i)), p.ParameterType)).ToArray());
				if (method.ReturnType != typeof(void))
				{
					Console.WriteLine("= " + result);
				}
				return;
			}
		}
		string value = string.Join(" ", args);
		PropertyInfo property = t.GetProperty(member, flags);
		if (property != null)
		{
			property.SetValue(target, Arg(value, property.PropertyType));
		}
		else
		{
			FieldInfo field = t.GetField(member, flags) ?? throw new MissingMemberException(type, member);
			field.SetValue(target, Arg(value, field.FieldType));
		}
	}

	static object Arg(string s, Type type)
	{
		return s == "null" && !type.IsValueType ? null : type.IsEnum ? Enum.Parse(type, s, true) : Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}
}
