using UnityEngine;
using UnityEngine.UI;

namespace QuareVia {
/// <summary>
/// Popup window with flashing loading text model.
/// </summary>
public class PopupWaitModel : PopupModel {

    [Header("UI")]
    [SerializeField]
    Text m_descriptionText;

    [SerializeField]
    Text m_loadingText;

    /// <summary>Initialize the description and loading text.</summary>
    public void Initialize(
        string description,
        string loading
    ) {
        m_descriptionText.text = description;
        m_loadingText.text = loading;
    }

    /// <summary>Update the text fade.</summary>
    void Update() {
        // Alpha cycles 0 to 1 to 0 every 2 seconds while the text keeps its own color.
        m_loadingText.color = new Color(
            m_loadingText.color.r,
            m_loadingText.color.g,
            m_loadingText.color.b,
            Mathf.PingPong(Time.time, 1.0f));
    }
}

}
