/*
 * Adds a detail text and one option button to the base popup. Initialize sets the heading and exit
 * behavior through InitializeHeading, then the detail text and button through InitializeOne, which
 * subclasses can call as well.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia {
/// <summary>
/// Popup window with single blue option button model.
/// </summary>
public class PopupOneModel : PopupModel {

    [Header("Popup One")]
    [SerializeField]
    Text m_detailText;
    [SerializeField]
    InputButton m_optionOneButton;
    [SerializeField]
    Image m_optionOneBacking;
    [SerializeField]
    Text m_optionOneText;

    PopupHandler m_optionOneHandler;
    Close m_optionOneClose;

    /// <summary>Initialize the popup with one button.</summary>
    public void Initialize(
        string heading,
        string details,
        PopupHandler handler,
        Color color,
        string text,
        Close close,
        PopupHandler exitHandler,
        Close exitClose
    ) {
        InitializeHeading(
            heading,
            exitHandler,
            exitClose);
        InitializeOne(
            details,
            handler,
            color,
            text,
            close);
    }

    /// <summary>Set the option one text and button.</summary>
    protected void InitializeOne(
        string details,
        PopupHandler handler,
        Color color,
        string text,
        Close close
    ) {
        m_detailText.text = details;
        m_optionOneHandler = handler;
        m_optionOneClose = close;
        m_optionOneBacking.color = color;
        m_optionOneText.text = text;
        // The button is interactable only if pressing it does something: it has a handler, or it
        // closes the popup. A Close.NO button with no handler stays inert.
        m_optionOneButton.targetInteractable = m_optionOneHandler != null || m_optionOneClose == Close.YES;
    }

    /// <summary>Invoke the first option button.</summary>
    public void ButtonOptionOne() {
        // The close runs first, popping the top popup from InterfaceStack and showing the one
        // below. Only then does the handler run, so anything it pushes lands on top of the updated
        // stack.
        DoClose(m_optionOneClose);
        if (m_optionOneHandler != null) {
            m_optionOneHandler();
        }
    }
}

}
