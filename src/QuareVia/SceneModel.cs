using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuareVia {
/// <summary>
/// Scene model with notifications for shutdown on stack push pop.
/// </summary>
public class SceneModel : MonoBehaviour {

    /// <summary>Scene shutdown handler callback.</summary>
    public delegate void ShutdownHandler(
        InterfaceStack.StackMode mode,
        string nextScene);

    ShutdownHandler m_shutdownHandler;

    /// <summary>Notify stack that the scene is loaded.</summary>
    private void Start() {
        // Start runs after the scene loads, which moves the stack from loading to fade in.
        InterfaceStack.SceneLoaded(this);
    }

    /// <summary>Initialize the scene.</summary>
    public void Initialize(
        ShutdownHandler shutdownHandler
    ) {
        m_shutdownHandler = shutdownHandler;
        // A missing handler is logged but allowed; Shutdown then does nothing.
        if (m_shutdownHandler == null) {
            Debug.LogError(
                "SceneModel shutdown handler missing: " +
                SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>Callback the shutdown if needed.</summary>
    public void Shutdown(
        InterfaceStack.StackMode mode,
        string nextScene
    ) {
        if (m_shutdownHandler != null) {
            m_shutdownHandler(
                mode,
                nextScene);
        }
    }
}

}
