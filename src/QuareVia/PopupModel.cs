using UnityEngine;
using UnityEngine.UI;

namespace QuareVia {
/// <summary>
/// Common popup model model.
/// </summary>
public class PopupModel : MonoBehaviour {

    /// <summary>Exit button popup callbacks.</summary>
    public delegate void PopupHandler();

    /// <summary>Popup closing types.</summary>
    public enum Close {
        NO,
        YES
    }

    [SerializeField]
    [Header("Base")]
    PopupHeadingModel m_headingModel;

    PopupHandler m_exitHandler;
    Close m_exitClose;

    /// <summary>Heading text.</summary>
    public string heading {
        get {
            return m_headingModel.heading;
        }
    }

    /// <summary>Activate model game object.</summary>
    public virtual void Show() {
        gameObject.SetActive(true);
    }

    /// <summary>Deactivate model game object.</summary>
    public virtual void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>Initialize the heading text and exit button.</summary>
    protected void InitializeHeading(
        string heading,
        PopupHandler exitHandler,
        Close exitClose
    ) {
        m_exitHandler = exitHandler;
        m_exitClose = exitClose;
        // The exit button is enabled only when exiting either closes the popup or calls a handler;
        // otherwise it would do nothing.
        m_headingModel.Initialize(heading, ExitHandler, m_exitHandler != null || m_exitClose == Close.YES);
    }

    /// <summary>Close the whole popup modal if yes.</summary>
    protected void DoClose(
        Close close
    ) {
        // Closing pops the top of the popup stack, so it assumes this popup is on top.
        if (close == Close.YES) {
            InterfaceStack.PopPopup();
        }
    }

    /// <summary>Exit called when user exits popup or clicks exit button.</summary>
    void ExitHandler() {
        // The popup is closed before the handler runs, so a handler that pushes a new popup puts
        // it above the popup beneath, not this one.
        DoClose(m_exitClose);
        if (m_exitHandler != null) {
            m_exitHandler();
        }
    }
}

}
