using UnityEngine;
using UnityEngine.UI;

namespace QuareVia {
/// <summary>
/// Common popup heading text and exit button model.
/// </summary>
public class PopupHeadingModel : MonoBehaviour {

    /// <summary>Exit button callback.</summary>
    public delegate void ExitHandler();

    [SerializeField]
    Text m_headingText;
    [SerializeField]
    InputButton m_exitButton;

    ExitHandler m_exitHandler;

    /// <summary>Heading text.</summary>
    public string heading {
        get {
            return m_headingText.text;
        }
    }

    /// <summary>Initialize with text and optional exit button.</summary>
    public void Initialize(
        string heading,
        ExitHandler exitHandler,
        bool active
    ) {
        // A missing heading or exit button hides the whole heading instead of showing it half set
        // up.
        if (string.IsNullOrEmpty(heading)) {
            gameObject.SetActive(false);
            Debug.LogError(
                "Popup header text missing");
        } else if (m_exitButton == null) {
            gameObject.SetActive(false);
            Debug.LogError(
                "Popup exit button missing: " +
                heading);
        } else {
            m_headingText.text = heading;
            m_exitHandler = exitHandler;
            // The exit button is interactable only when the caller says its exit does something.
            m_exitButton.targetInteractable = active;
        }
    }

    /// <summary>Invoke the custom exit button handler.</summary>
    public void ButtonExit() {
        if (m_exitHandler != null) {
            m_exitHandler();
        }
    }
}

}
