/*
 * Displays one ongoing aspect on an image and a text; Initialize stores the aspect and refreshes
 * the display at once.
 */
#region Imports

using UnityEngine;
using UnityEngine.UI;

using QuareVia;

#endregion
namespace Dungeon
{
public partial class OngoingModel : MonoBehaviour
{
    // MEMBER DATA
    [SerializeField]
    private Image m_image = null;

    [SerializeField]
    private Text m_text = null;

    private AspectOngoing m_ongoing;

    // MEMBER METHODS

    public void Initialize(AspectOngoing ongoing)
    {
        m_ongoing = ongoing;
        Refresh();
    }
}
}
