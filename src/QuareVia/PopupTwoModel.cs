/*
 * Adds a second option button to the one-option popup. Initialize calls InitializeHeading,
 * InitializeOne and InitializeTwo in turn, so the detail text and first option keep the parent's
 * behavior. The second option follows the same rules for interactability and for closing before
 * its handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia {
/// <summary>
/// Popup window with green and blue options buttons model.
/// </summary>
public class PopupTwoModel : PopupOneModel {

    [Header("Popup Two")]
    [SerializeField]
    InputButton m_optionTwoButton;
    [SerializeField]
    Image m_optionTwoBacking;
    [SerializeField]
    Text m_optionTwoText;

    /// <summary>
    /// Set only by InitializeTwo. Until then the handler is null and the close defaults to the
    /// enum's first value, NO.
    /// </summary>
    PopupHandler m_optionTwoHandler;
    Close m_optionTwoClose;

    /// <summary>Initialize the popup with description text.</summary>
    public void Initialize(
        string heading,
        string details,
        PopupHandler handlerOne,
        Color colorOne,
        string textOne,
        Close closeOne,
        PopupHandler handlerTwo,
        Color colorTwo,
        string textTwo,
        Close closeTwo,
        PopupHandler exitHandler,
        Close exitClose
    ) {
        InitializeHeading(
            heading,
            exitHandler,
            exitClose);
        InitializeOne(
            details,
            handlerOne,
            colorOne,
            textOne,
            closeOne);
        InitializeTwo(
            handlerTwo,
            colorTwo,
            textTwo,
            closeTwo);
    }

    /// <summary>Set the option two text and button.</summary>
    protected void InitializeTwo(
        PopupHandler handler,
        Color color,
        string text,
        Close close
    ) {
        m_optionTwoHandler = handler;
        m_optionTwoClose = close;
        m_optionTwoBacking.color = color;
        m_optionTwoText.text = text;
        // Same rule as option one: the button is interactable only with a handler or a close that
        // pops the popup.
        m_optionTwoButton.targetInteractable = m_optionTwoHandler != null || m_optionTwoClose == Close.YES;
    }

    /// <summary>Invoke the second option button.</summary>
    public void ButtonOptionTwo() {
        // The popup is popped before the handler runs, matching option one, so a handler that
        // opens another popup stacks it above whatever remains.
        DoClose(m_optionTwoClose);
        if (m_optionTwoHandler != null) {
            m_optionTwoHandler();
        }
    }
}

}
