/*
 * Keeps one persistent instance that manages a stack of scene names, a stack of popups, and
 * optional tutorial and loading overlays. PushScene, ReplaceScene and PopScene only record a
 * request through StartTransition, which disables clicks. Update then steps through fade out, load
 * start, loading and fade in. During loading, a SceneModel in the new scene must call SceneLoaded
 * to record the scene and move on to fade in; EndTransition then re-enables clicks. A pop that
 * leaves no scene to return to takes the quit path. Popup pushes and pops hide and show the top
 * popup and report each change to an optional handler.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

namespace QuareVia {

/// <summary>
/// Interface scene stack, used for switching between different
/// scenes.  Has fade to black transition and simple loading
/// indicator.
/// </summary>
public class InterfaceStack : MonoBehaviour {

    /// <summary>Application quit callback.</summary>
    public delegate void AppQuitHandler();

    /// <summary>Popup state update callback.</summary>
    public delegate void PopupHandler(
        PopupModel model,
        PopupState state,
        int depth);

    /// <summary>
    /// CLOSE is an alias of POP with the same value 1, so a handler receives both as one state.
    /// </summary>
    public enum PopupState {
        PUSH = 0,
        POP = 1,
        CLOSE = POP,
        HIDE = 2,
        SHOW = 3,
    }

    /// <summary>Tutorial start callback.</summary>
    public delegate void TutorialHandler(
        TutorialData tutorial);

    /// <summary>Possible stack push pop modes.</summary>
    public enum StackMode {
        /// <summary>
        /// NONE means idle. Any other value blocks new scene requests and DisableFade until
        /// EndTransition.
        /// </summary>
        NONE = 0,
        PUSH,
        POP,
        REPLACE
    }

    /// <summary>Possible transition stack phases.</summary>
    enum Transition {
        /// <summary>
        /// Phases run in declared order after NONE. LOADING lasts until SceneLoaded is called.
        /// </summary>
        NONE = 0,
        FADE_OUT,
        LOAD_START,
        LOADING,
        FADE_IN
    }

    /// <summary>Preference key for saving tutorial disable.</summary>
    const string TUTORIAL_DISABLE_PREF_KEY = "TutorialDisbale";

    /// <summary>
    /// Optional overlay. Every use checks for null, and a tutorial in progress is stopped at each
    /// scene change.
    /// </summary>
    [Header("Overlays")]
    [SerializeField]
    TutorialModel m_tutorialModel;

    [SerializeField]
    LoadingModel m_loadingModel;

    [Header("Transitions")]
    [SerializeField]
    Image m_transitionImage;
    /// <summary>
    /// Seconds per fade. Time.deltaTime is divided by it, so zero gives an infinite step and the
    /// fade completes on its first frame.
    /// </summary>
    [SerializeField]
    float m_fadeDuration;

    /// <summary>
    /// Static so it outlives the instance. It is loaded from PlayerPrefs in Awake and written back
    /// by SetTutorialDisable.
    /// </summary>
    static bool s_tutorialDisabled;

    // Optional application quit callback
    AppQuitHandler m_appQuitHandler;

    // Optional popup update callback
    PopupHandler m_popupHandler;

    // Optional tutorial update callback
    TutorialHandler m_tutorialStartHandler;

    // Scene stack, top is the most recent
    Stack<string> m_sceneStack = new Stack<string>();

    // Current loaded scene model for shutdown calls
    SceneModel m_sceneModel;

    // Current stack push pop state
    StackMode m_mode;

    // Last stack transition state
    StackMode m_lastMode;

    // Current stack transition state
    Transition m_transition;

    // Next scene the stack is transitioning from/to
    string m_nextScene;

    // Whether the transition fade out/in is disabled
    bool m_fadeDisable;

    // Transition fade normalized time, 0 - 1
    float m_fadeTime;

    // Scene popup stack, top is highest priority
    Stack<PopupModel> m_popupStack = new Stack<PopupModel>();

    /// <summary>Whether initialized.</summary>
    static public bool initialized {
        get {
            // Becomes false again once the quit path clears s_instance. Update and every static
            // entry point check this first.
            return s_instance != null;
        }
    }

    /// <summary>Interface stack instance.</summary>
    static InterfaceStack s_instance = null;
    static public InterfaceStack instance {
        get {
            return s_instance;
        }
    }

    /// <summary>Whether the stack has a transition in progress.</summary>
    static public bool inTransition {
        // True from StartTransition until EndTransition, including the frames spent waiting for
        // the scene to load.
        get {
            return
                s_instance != null &&
                s_instance.m_mode != StackMode.NONE;
        }
    }

    /// <summary>Last transition mode.</summary>
    static public StackMode lastSceneMode {
        // EndTransition does not clear m_lastMode, so this still reports the mode of the finished
        // transition in the scene that was loaded.
        get {
            return
                s_instance != null ?
                s_instance.m_lastMode : StackMode.NONE;
        }
    }

    /// <summary>Whether loading modal is active.</summary>
    static public bool loadingInProgress {
        // The && binds tighter than ?:, so the condition is initialized and a non-null loading
        // model; otherwise the result is false.
        get {
            return
                initialized &&
                s_instance.m_loadingModel != null ?
                    s_instance.m_loadingModel.gameObject.activeSelf :
                    false;
        }
    }

    /// <summary>Whether tutorials are disabled.</summary>
    static public bool tutorialDisabled {
        get {
            return
                initialized &&
                s_tutorialDisabled;
        }
    }

    /// <summary>Whether a tutorial is in progress.</summary>
    static public bool tutorialInProgress {
        // Uses Unity's object-to-bool test on the tutorial model, with the same precedence as
        // loadingInProgress.
        get {
            return
                initialized &&
                s_instance.m_tutorialModel ?
                    s_instance.m_tutorialModel.inProgress : false;
        }
    }

    /// <summary>Keep between scene instance.</summary>
    void Awake() {
        // Keeps this component's object through the Single-mode loads below. s_instance is
        // assigned last, so the most recent Awake wins.
        Object.DontDestroyOnLoad(this);
        s_tutorialDisabled =
            PlayerPrefs.GetInt(
                TUTORIAL_DISABLE_PREF_KEY,
                0) != 0;
        s_instance = this;
    }

    /// <summary>Update the stack transition.</summary>
    void Update() {
        // After the quit path nulls s_instance, this also stops the transition from running again.
        if (!initialized) {
            return;
        }
        if (m_mode != StackMode.NONE) {
            var color = m_transitionImage.color;
            // Scene push pop transitions through three phases fade out,
            // scene loading, fade in
            switch (m_transition) {
            case Transition.FADE_OUT:
                // Fade out to a transparent black screen
                m_fadeTime +=
                    Time.deltaTime / m_fadeDuration;
                // Example: with m_fadeDuration 0.5 at 60 frames per second, each frame adds about
                // 0.033, so the screen is fully black after about 30 frames. With fading disabled,
                // this phase finishes in one frame.
                if (m_fadeDisable || m_fadeTime >= 1.0f) {
                    color.a = 1.0f;
                    m_fadeTime = 0;
                    // m_fadeTime is reset so FADE_IN can reuse it from 0.
                    m_transition = Transition.LOAD_START;
                } else {
                    color.a = m_fadeTime;
                }
                m_transitionImage.color = color;
                // The overlay image is shown only when fades are enabled, so a disabled fade never
                // covers the screen.
                m_transitionImage.gameObject.SetActive(
                    !m_fadeDisable);
                break;
            // Runs within a single frame and either starts an async load or quits.
            case Transition.LOAD_START:
                // If a tutorial was in progress end it
                if (
                    m_tutorialModel != null &&
                    m_tutorialModel.inProgress
                ) {
                    Debug.Log(
                        "Interface tutorial stopped");
                    m_tutorialModel.StopTutorial();
                }
                // The loading dialog is hidden before the old scene is shut down.
                HideLoading();
                // Pop/Replace scene name if the stack stack not empty
                if (
                    m_mode == StackMode.REPLACE ||
                    m_mode == StackMode.POP
                ) {
                    // The top of the stack is the current scene, pushed by SceneLoaded. POP and
                    // REPLACE remove it here. For POP, the next entry becomes the target. Example:
                    // [Menu, Game] with Game on top pops Game, and the target is Menu.
                    if (m_sceneStack.Count > 0) {
                        m_sceneStack.Pop();
                    }
                    // Should have pushed the go scene onto the stack
                    if (
                        m_mode == StackMode.POP &&
                        !string.IsNullOrEmpty(m_nextScene)
                    ) {
                        // PopScene always passes null, so a name here is only logged and is then
                        // overwritten by the Peek below if the stack still has entries.
                        Debug.LogError(
                            "Interface scene pop next scene unexpected: " +
                            m_nextScene);
                    }
                    if (
                        m_mode == StackMode.POP &&
                        m_sceneStack.Count > 0
                    ) {
                        m_nextScene = m_sceneStack.Peek();
                    }
                }
                // Shutdown previous scene if it is tracking
                if (m_sceneModel != null) {
                    // The old scene's handler learns the mode and the target. The target is null
                    // on the quit path.
                    m_sceneModel.Shutdown(
                        m_mode,
                        m_nextScene);
                    m_sceneModel = null;
                }
                // If have a scene to load start it
                if (!string.IsNullOrEmpty(m_nextScene)) {
                    m_transition = Transition.LOADING;
                    SceneManager.LoadSceneAsync(
                        m_nextScene,
                        LoadSceneMode.Single);
                }
                // Empty scene to load quit the application
                else {
                    Debug.Log("Interface app quit");
                    if (m_appQuitHandler != null) {
                        m_appQuitHandler();
                    }
                    // The instance is cleared before quitting, so later static calls log errors
                    // instead of acting.
                    s_instance = null;
                    Application.Quit();
                }
                break;
            // No timeout: the stack stays here until SceneLoaded is called from the new scene.
            case Transition.LOADING:
                // Waiting for new scene to load
                break;
            case Transition.FADE_IN:
                // Fade in from a transparent black screen
                m_fadeTime +=
                    Time.deltaTime / m_fadeDuration;
                // Alpha runs from 1 down to 0 as m_fadeTime goes from 0 to 1, mirroring the fade
                // out.
                if (m_fadeDisable || m_fadeTime >= 1.0f) {
                    color.a = 0f;
                    m_transitionImage.color = color;
                    m_transitionImage.gameObject.SetActive(false);
                    EndTransition();
                } else {
                    color.a = 1.0f - m_fadeTime;
                    m_transitionImage.color = color;
                }
                break;
            // Any other phase while a mode is set is logged and reset, so the stack does not stay
            // stuck.
            default:
                Debug.LogError(
                    "Interface operation transition unexpected: " +
                    m_transition);
                EndTransition();
                break;
            }
        }
        // Otherwise update the tutorial
        else if (m_tutorialModel != null) {
            // Tutorials advance only while no scene transition is running.
            m_tutorialModel.UpdateTutorial();
        }
    }

    /// <summary>Set handler for the application quit.</summary>
    static public void SetAppQuitHandler(
        AppQuitHandler appQuitHandler
    ) {
        // Handlers are stored on the instance, so they must be set after Awake. Each setter
        // replaces the previous handler.
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else {
            s_instance.m_appQuitHandler =
                appQuitHandler;
        }
    }

    /// <summary>Set an optional popup managed callback.</summary>
    static public void SetPopupHandler(
        PopupHandler popupHandler
    ) {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else {
            s_instance.m_popupHandler =
                popupHandler;
        }
    }

    /// <summary>Set an optional tutorial start callback.</summary>
    static public void SetTutorialHandler(
        TutorialHandler startHandler
    ) {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else {
            s_instance.m_tutorialStartHandler =
                startHandler;
        }
    }

    /// <summary>Disable fade transitions.</summary>
    static public void DisableFade(bool disable) {
        // Refused during a transition, so the fade mode cannot change partway through a fade.
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else if (s_instance.m_mode != StackMode.NONE) {
            Debug.LogError(
                "InterfaceStack already transitioning");
        } else {
            s_instance.m_fadeDisable =
                disable;
        }
    }

    /// <summary>Push a scene onto the stack.</summary>
    static public void PushScene(string sceneName) {
        // Null or empty names are rejected here because an empty target in LOAD_START means quit.
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else if (s_instance.m_mode != StackMode.NONE) {
            Debug.LogError(
                "InterfaceStack already transitioning");
        } else if (string.IsNullOrEmpty(sceneName)) {
            Debug.LogError(
                "InterfaceStack push scene name empty");
        } else {
            s_instance.StartTransition(
                StackMode.PUSH,
                sceneName);
        }
    }

    /// <summary>Replace the current scene.</summary>
    static public void ReplaceScene(string sceneName) {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else if (s_instance.m_mode != StackMode.NONE) {
            Debug.LogError(
                "InterfaceStack already transitioning");
        } else if (string.IsNullOrEmpty(sceneName)) {
            Debug.LogError(
                "InterfaceStack replace scene name empty");
        } else {
            s_instance.StartTransition(
                StackMode.REPLACE,
                sceneName);
        }
    }

    /// <summary>Pop the current scene.</summary>
    static public void PopScene() {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else if (s_instance.m_mode != StackMode.NONE) {
            Debug.LogError(
                "InterfaceStack already transitioning");
        } else {
            // A null target lets LOAD_START take the previous scene from the stack.
            s_instance.StartTransition(
                StackMode.POP,
                null);
        }
    }

    /// <summary>Confirm the scene has loaded.</summary>
    static public void SceneLoaded(SceneModel sceneModel) {
        // Expected from the new scene's SceneModel.Start. It is accepted only in the LOADING
        // phase, and any other call is logged and ignored.
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else if (s_instance.m_mode == StackMode.NONE) {
            Debug.LogError(
                "InterfaceStack not transitioning");
        } else if (s_instance.m_transition != Transition.LOADING) {
            Debug.LogError(
                "InterfaceStack not loading: " + s_instance.m_transition);
        } else if (sceneModel == null) {
            Debug.LogError(
                "InterfaceStack scene model missing");
        } else {
            // POP already left the target on top, so it is not pushed again. REPLACE popped the
            // old name earlier, so the size stays the same: [Menu] replaced by Shop becomes
            // [Shop].
            if (s_instance.m_mode != StackMode.POP) {
                s_instance.m_sceneStack.Push(
                    SceneManager.GetActiveScene().name);
            }
            s_instance.m_sceneModel = sceneModel;
            s_instance.m_transition = Transition.FADE_IN;
            // Clears the target so a later POP does not log it as unexpected.
            s_instance.m_nextScene = null;
        }
    }

    /// <summary>Push a popup onto the stack, hiding the current one.</summary>
    static public void PushPopup(PopupModel popup) {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else if (popup == null) {
            Debug.LogError(
                "InterfaceStack popup missing");
        } else {
            // The hidden popup is reported with the count before the push, its own depth. The new
            // popup is then reported with the count after the push. With one popup open, this
            // gives HIDE at depth 1 and PUSH at depth 2.
            if (s_instance.m_popupStack.Count > 0) {
                var oldPopup = s_instance.m_popupStack.Peek();
                oldPopup.Hide();
                if (s_instance.m_popupHandler != null) {
                    s_instance.m_popupHandler(
                        oldPopup,
                        PopupState.HIDE,
                        s_instance.m_popupStack.Count);
                }
            }
            s_instance.m_popupStack.Push(popup);
            popup.Show();
            if (s_instance.m_popupHandler != null) {
                s_instance.m_popupHandler(
                    popup,
                    PopupState.PUSH,
                    s_instance.m_popupStack.Count);
            }
        }
    }

    /// <summary>Pop the current popup, showing the next one.</summary>
    static public void PopPopup() {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack uninitialized");
        } else if (s_instance.m_popupStack.Count < 1) {
            Debug.LogError(
                "InterfaceStack popup stack empty");
        } else {
            var curPopup = s_instance.m_popupStack.Peek();
            curPopup.Hide();
            if (s_instance.m_popupHandler != null) {
                s_instance.m_popupHandler(
                    curPopup,
                    PopupState.POP,
                    s_instance.m_popupStack.Count);
            }
            // Removed only after the handler runs, so POP reports the depth the popup had. SHOW
            // then reports the remaining count.
            s_instance.m_popupStack.Pop();
            if (s_instance.m_popupStack.Count > 0) {
                var nextPopup = s_instance.m_popupStack.Peek();
                nextPopup.Show();
                if (s_instance.m_popupHandler != null) {
                    s_instance.m_popupHandler(
                        nextPopup,
                        PopupState.SHOW,
                        s_instance.m_popupStack.Count);
                }
            }
        }
    }

    /// <summary>Enable/disable automatic display of tutorial.</summary>
    static public void SetTutorialDisable(bool disable) {
        // Works without an instance and persists at once to PlayerPrefs, although tutorialDisabled
        // reads false until an instance exists.
        s_tutorialDisabled = disable;
        PlayerPrefs.SetInt(
            TUTORIAL_DISABLE_PREF_KEY,
            s_tutorialDisabled ? 1 : 0);
    }

    /// <summary>Force a tutorial to start.</summary>
    static public bool StartTutorial(
        TutorialData tutorial,
        TutorialModel.ExitHandler exitHandler
    ) {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack empty");
        } else if (s_instance.m_tutorialModel == null) {
            Debug.LogError(
                "InterfaceStack tutorial empty");
        } else if (s_instance.m_tutorialModel.StartTutorial(tutorial, exitHandler)) {
            if (s_instance.m_tutorialStartHandler != null) {
                s_instance.m_tutorialStartHandler(tutorial);
            }
            return true;
        }
        return false;
    }

    /// <summary>Update the next tutorial actor.</summary>
    static public void TutorialActorUpdate(
        TutorialActor actor
    ) {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack empty");
        } else if (s_instance.m_tutorialModel == null) {
            Debug.LogError(
                "InterfaceStack tutorial empty");
        } else if (s_instance.m_tutorialModel != null) {
            s_instance.m_tutorialModel.UpdateActor(actor);
        }
    }

    /// <summary>Update the next tutorial position.</summary>
    static public void TutorialPositionUpdate(
        Int2 position
    ) {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack empty");
        } else if (s_instance.m_tutorialModel == null) {
            Debug.LogError(
                "InterfaceStack tutorial empty");
        } else {
            s_instance.m_tutorialModel.UpdatePosition(position); 
        }
    }

    /// <summary>Show the loading dialog with the specified text.</summary>
    static public void ShowLoading(
        string loadingText,
        Color loadingColor
    ) {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack empty");
        } else if (s_instance.m_loadingModel == null) {
            Debug.LogError(
                "InterfaceStack loading empty");
        } else if (string.IsNullOrEmpty(loadingText)) {
            Debug.LogError(
                "InterfaceStack loading text empty");
        } else if (s_instance.m_loadingModel.gameObject.activeSelf) {
            Debug.LogError(
                "InterfaceStack loading already showing");
        } else {
            // Refused if already showing, so an active dialog's text is never replaced. Initialize
            // runs before activation.
            s_instance.m_loadingModel.Initialize(
                loadingText,
                loadingColor);
            s_instance.m_loadingModel.gameObject.SetActive(
                true);
        }
    }

    /// <summary>Hide the loading dialog.</summary>
    static public void HideLoading() {
        if (s_instance == null) {
            Debug.LogError(
                "InterfaceStack empty");
        } else if (s_instance.m_loadingModel == null) {
            Debug.LogError(
                "InterfaceStack loading empty");
        } else {
            s_instance.m_loadingModel.gameObject.SetActive(
                false);
        }
    }

    /// <summary>Start a stack transition.</summary>
    void StartTransition(
        StackMode mode,
        string sceneName
    ) {
        // Clicks stay disabled until EndTransition. m_lastMode records the mode for lastSceneMode.
        InputBase.DisableClicks();
        m_lastMode = m_mode = mode;
        m_transition = Transition.FADE_OUT;
        m_nextScene = sceneName;
        m_fadeTime = 0f;
    }

    /// <summary>End a stack transition.</summary>
    void EndTransition() {
        // Returns to idle. m_lastMode is left as it was.
        m_mode = StackMode.NONE;
        m_transition = Transition.NONE;
        m_nextScene = null;
        m_fadeTime = 0f;
        InputBase.EnableClicks();
    }
}

}
