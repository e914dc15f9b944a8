using UnityEngine;

namespace QuareVia {
/// <summary>
/// Scene exit button model.
/// </summary>
public class SceneExitModel : MonoBehaviour {

    /// <summary>Whether scene can exit.</summary>
    public delegate bool CanExitCheck();

    CanExitCheck m_canExitCheck;

    /// <summary>Init with callback for exit check.</summary>
    public void Initialize(
        CanExitCheck canExitCheck
    ) {
        m_canExitCheck = canExitCheck;
    }

    /// <summary>Button call to exit if allowed.</summary>
    public void ButtonExit() {
        // With no check set the button always exits.
        if (m_canExitCheck == null ||
            m_canExitCheck()
        ) {
            InterfaceStack.PopScene();
        }
    }
}

}
