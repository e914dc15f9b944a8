using UnityEngine;
using UnityEngine.UI;

namespace QuareVia {
/// <summary>
/// Loading modal text model for simple loading wait indication.
/// </summary>
public class LoadingModel : MonoBehaviour {

    [SerializeField]
    [Header("UI")]
    Text m_loadingText;

    Color m_color;

    /// <summary>Initialize colors and text.</summary>
    public void Initialize(
        string loading,
        Color color
    ) {
        m_color = color;
        m_loadingText.text = loading;
        m_loadingText.color = m_color;
    }

    /// <summary>Update the text fade.</summary>
    void Update() {
        // The alpha scales the given color's alpha by a value cycling 0 to 1 to 0 every 2 seconds.
        m_loadingText.color =
            new Color(
                m_color.r,
                m_color.g,
                m_color.b,
                m_color.a * Mathf.PingPong(Time.time, 1.0f));
    }
}

}
