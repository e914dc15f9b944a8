/*
 * Holds the arrow sprite and map scene name set in the inspector, and passes them with the
 * caller's handler to its view, which owns the button.
 */
#region Imports

using UnityEngine;
using UnityEngine.UI;

using DraleLin;

#endregion
namespace Dungeon
{
public class NavigateModel : MonoBehaviour
{
    // DELEGATES
    public delegate void NavigateHandler(string map);

    // MEMBER DATA

    [SerializeField]
    private NavigateView m_view = null;

    [SerializeField]
    private Sprite m_arrow = null;

    [SerializeField]
    private string m_mapScene = null;

    // MEMBER METHODS

    public void Initialize(bool enable, NavigateHandler navigateHandler)
    {
        m_view.Initialize(enable, m_arrow, m_mapScene, navigateHandler);
    }
}
}
