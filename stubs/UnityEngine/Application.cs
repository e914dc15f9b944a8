// Stand-in for UnityEngine.Application, PlayerPrefs, Time and Debug, answered by EngineHost.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get { return EngineHost.persistentDataPath; }
        }

        public static string loadedLevelName
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        public static void LoadLevel(string name)
        {
            SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, where Unity opens it in the browser.
            EngineHost.log("OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only sets a flag that EngineHost.RunFrames stops on, where Unity closes the player.
            EngineHost.quitRequested = true;
        }
    }

    /// <summary>
    /// Kept in memory; Save writes persistentDataPath/playerprefs.txt, one key, type and value a line, read on first use.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        private static string file
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        private static Dictionary<string, object> values
        {
            get
            {
                if (s_values != null)
                    return s_values;
                s_values = new Dictionary<string, object>();
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] part = line.Split('\t', 3);
                        if (part.Length == 3)
                            s_values[part[0]] = part[1] == "int" ? int.Parse(part[2], CultureInfo.InvariantCulture)
                                : (object)float.Parse(part[2], CultureInfo.InvariantCulture);
                    }
                }
                return s_values;
            }
        }

        /// <summary>
        /// Forgets the keys in memory; they are read again on next use.
        /// </summary>
        internal static void Unload()
        {
            s_values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int found ? found : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return values.TryGetValue(key, out value) && value is float found ? found : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
                lines.Add(pair.Key + "\t" + (pair.Value is int ? "int" : "float") + "\t"
                    + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            // Values reach the file only through this call, where Unity also saves them when the
            // application quits.
            File.WriteAllLines(file, lines);
        }
    }

    /// <summary>
    /// Simulated time: every frame lasts EngineHost.frameStep.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// A fixed step from the host, unlike Unity, which measures each frame's real duration.
        /// </summary>
        public static float deltaTime
        {
            get { return EngineHost.frameStep; }
        }

        public static float time
        {
            get { return EngineHost.s_time; }
        }

        public static float unscaledTime
        {
            get { return EngineHost.s_time; }
        }

    }

    /// <summary>
    /// Lines go to EngineHost.log.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always false here, where Unity gives true in the Editor and in development builds.
            get { return false; }
        }

        public static void Log(object message)
        {
            EngineHost.log(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            EngineHost.log("Warning: " + (message == null ? "Null" : message.ToString()));
        }

        public static void LogError(object message)
        {
            EngineHost.log("Error: " + (message == null ? "Null" : message.ToString()));
        }

        public static void LogException(Exception exception)
        {
            EngineHost.log("Error: " + exception);
        }
    }
}
