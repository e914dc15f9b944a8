// Stand-in for Unity's player loop: EngineHost is the host program's control of frames, scenes, time and the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Live GameObjects and Behaviours in creation order; destroyed ones and prefabs are pruned each frame.
        /// </summary>
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        internal static string s_pendingScene;
        internal static string s_activeScene = "";
        internal static float s_time;
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static readonly List<string> s_clicks = new List<string>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>
        /// While a scene builder runs: the behaviours whose Awake and OnEnable wait for it to return.
        /// </summary>
        private static List<Behaviour> s_deferred;
        private static string s_persistentDataPath;

        public static float frameStep { get; set; } = 1f / 30f;

        public static int frame { get; private set; }

        public static bool quitRequested { get; set; }

        public static Action<string> log { get; set; } = Console.WriteLine;

        public static string resourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Made if missing; PlayerPrefs are read again from a new one.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                    persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                return s_persistentDataPath;
            }
            set
            {
                Directory.CreateDirectory(value);
                s_persistentDataPath = value;
                PlayerPrefs.Unload();
            }
        }

        public static IEnumerable<Object> liveObjects
        {
            get
            {
                foreach (GameObject gameObject in s_objects.ToArray())
                {
                    if (gameObject.m_destroyed || !gameObject.m_live)
                        continue;
                    yield return gameObject;
                    foreach (Component component in gameObject.m_components.ToArray())
                        yield return component;
                }
            }
        }

        /// <summary>
        /// Destroys every live object without messages and forgets time, coroutines, loaded assets, pending loads,
        /// clicks, PlayerPrefs in memory and the quit flag. Scene builders stay registered.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in s_objects)
                gameObject.Vanish();
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_pendingDestroy.Clear();
            s_clicks.Clear();
            s_deferred = null;
            s_pendingScene = null;
            s_activeScene = "";
            s_time = 0f;
            frame = 0;
            quitRequested = false;
            Resources.Unload();
            PlayerPrefs.Unload();
        }

        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad and runs the scene's builder; Awake and OnEnable of
        /// what it makes run, in order, when it returns.
        /// </summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!s_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject gameObject in s_objects.ToArray())
                if (gameObject.m_live && gameObject.transform.m_parent == null && !gameObject.m_keep)
                    gameObject.DestroyTree();
            s_activeScene = name;
            s_deferred = new List<Behaviour>();
            try
            {
                build();
            }
            finally
            {
                List<Behaviour> deferred = s_deferred;
                s_deferred = null;
                foreach (Behaviour behaviour in deferred)
                    Sync(behaviour);
            }
        }

        /// <summary>
        /// One frame: a queued scene load, Start, Update, coroutines, LateUpdate, OnGUI, then the pending Destroys.
        /// </summary>
        public static void Frame()
        {
            frame++;
            if (s_pendingScene != null)
            {
                string name = s_pendingScene;
                s_pendingScene = null;
                LoadScene(name);
            }
            s_objects.RemoveAll(gameObject => gameObject.m_destroyed || !gameObject.m_live);
            s_behaviours.RemoveAll(behaviour => behaviour.m_destroyed || !behaviour.m_gameObject.m_live);
            foreach (Behaviour behaviour in s_behaviours.ToArray())
            {
                if (!behaviour.m_started && Runs(behaviour))
                {
                    behaviour.m_started = true;
                    Send(behaviour, "Start");
                }
            }
            Broadcast("Update");
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (coroutine.m_done || coroutine.m_frame >= frame)
                    continue;
                coroutine.m_frame = frame;
                if (coroutine.m_owner.m_destroyed || !coroutine.m_owner.m_gameObject.activeInHierarchy)
                    coroutine.m_done = true;
                else
                    Step(coroutine);
            }
            s_coroutines.RemoveAll(coroutine => coroutine.m_done);
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            while (s_pendingDestroy.Count > 0)
            {
                Object[] pending = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object obj in pending)
                    Object.DestroyImmediate(obj);
            }
            s_time += frameStep;
        }

        /// <summary>
        /// Stops early once Application.Quit was called.
        /// </summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !quitRequested; i++)
                Frame();
        }

        /// <summary>
        /// The next GUI.Button with this label returns true, once.
        /// </summary>
        public static void ClickGui(string label)
        {
            s_clicks.Add(label);
        }

        public static bool ConsumeGuiClick(string label)
        {
            return s_clicks.Remove(label);
        }

        /// <summary>
        /// Takes the object and its children out of the world, without messages: a prefab to Instantiate.
        /// </summary>
        public static void MakePrefab(GameObject gameObject)
        {
            gameObject.transform.Attach(null);
            foreach (GameObject part in gameObject.Tree())
                part.m_live = false;
        }

        /// <summary>
        /// Puts finished clones in the world, then runs their Awake and OnEnable.
        /// </summary>
        internal static void Enter(List<GameObject> made)
        {
            foreach (GameObject gameObject in made)
            {
                gameObject.m_live = true;
                s_objects.Add(gameObject);
                foreach (Component component in gameObject.m_components)
                    if (component is Behaviour behaviour)
                        s_behaviours.Add(behaviour);
            }
            foreach (GameObject gameObject in made)
                foreach (Component component in gameObject.m_components.ToArray())
                    if (component is Behaviour behaviour)
                        Sync(behaviour);
        }

        internal static void SyncTree(GameObject root)
        {
            foreach (GameObject gameObject in root.Tree())
                foreach (Component component in gameObject.m_components.ToArray())
                    if (component is Behaviour behaviour)
                        Sync(behaviour);
        }

        /// <summary>
        /// Brings the messages up to the behaviour's state: Awake once it is first active in the world, then
        /// OnEnable or OnDisable as it turns enabled and active or not.
        /// </summary>
        internal static void Sync(Behaviour behaviour)
        {
            if (s_deferred != null)
            {
                s_deferred.Add(behaviour);
                return;
            }
            if (behaviour.m_destroyed)
                return;
            if (!behaviour.m_gameObject.activeInHierarchy)
            {
                if (behaviour.m_onEnabled)
                {
                    behaviour.m_onEnabled = false;
                    Send(behaviour, "OnDisable");
                }
                return;
            }
            if (!behaviour.m_awoken)
            {
                behaviour.m_awoken = true;
                Send(behaviour, "Awake");
                if (behaviour.m_destroyed || !behaviour.m_gameObject.activeInHierarchy)
                    return;
            }
            if (behaviour.m_enabled != behaviour.m_onEnabled)
            {
                behaviour.m_onEnabled = behaviour.m_enabled;
                Send(behaviour, behaviour.m_enabled ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>
        /// OnDisable if enabled, OnDestroy if awoken: the messages of a destroy.
        /// </summary>
        internal static void Retire(Behaviour behaviour)
        {
            if (behaviour.m_onEnabled)
            {
                behaviour.m_onEnabled = false;
                Send(behaviour, "OnDisable");
            }
            if (behaviour.m_awoken)
            {
                behaviour.m_awoken = false;
                Send(behaviour, "OnDestroy");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutine.m_frame = frame;
            Step(coroutine);
            if (!coroutine.m_done)
                s_coroutines.Add(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs to the next yield; a yielded IEnumerator runs nested, anything else waits a frame.
        /// </summary>
        private static void Step(Coroutine coroutine)
        {
            try
            {
                while (coroutine.m_stack.Count > 0)
                {
                    IEnumerator top = coroutine.m_stack.Peek();
                    if (!top.MoveNext())
                        coroutine.m_stack.Pop();
                    else if (top.Current is IEnumerator nested)
                        coroutine.m_stack.Push(nested);
                    else
                        return;
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            coroutine.m_done = true;
        }

        private static bool Runs(Behaviour behaviour)
        {
            return !behaviour.m_destroyed && behaviour.m_enabled && behaviour.m_gameObject.activeInHierarchy;
        }

        private static void Broadcast(string message)
        {
            foreach (Behaviour behaviour in s_behaviours.ToArray())
                if (behaviour.m_started && Runs(behaviour))
                    Send(behaviour, message);
        }

        /// <summary>
        /// Calls the parameterless instance method of that name, private too; an exception is logged, as Unity does.
        /// </summary>
        internal static void Send(Object target, string message)
        {
            MethodInfo method = FindMethod(target.GetType(), message);
            if (method == null)
                return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo method;
            if (s_methods.TryGetValue((type, name), out method))
                return method;
            for (Type t = type; method == null && t != null; t = t.BaseType)
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            s_methods[(type, name)] = method;
            return method;
        }
    }
}
