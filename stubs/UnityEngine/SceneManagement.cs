// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's registered builders (see EngineHost).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Loads at the start of the next frame; every load replaces the scene (Single).
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            EngineHost.s_pendingScene = sceneName;
            return new AsyncOperation();
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = EngineHost.s_activeScene };
        }
    }
}
