/*
 * A navigation button that sends its map scene name to a handler when pressed. Initialize stores
 * the handler and scene and sets the arrow sprite.
 */
#region Imports

using UnityEngine;
using UnityEngine.UI;

using QuareVia;

#endregion
namespace Dungeon
{
public class NavigateView : MonoBehaviour
{
    // MEMBER DATA

    [SerializeField]
    private Image m_arrow = null;

    [SerializeField]
    private InputButton m_input = null;

    private NavigateModel.NavigateHandler m_navigateHandler = null;
    private string m_mapScene = null;

    // MEMBER METHODS

    public void Initialize(bool enable, Sprite arrow, string mapScene, NavigateModel.NavigateHandler navigateHandler)
    {
        m_navigateHandler = navigateHandler;
        m_mapScene = mapScene;
        m_arrow.sprite = arrow;
        // Clickable only when enabled and a scene name is set.
        m_input.targetInteractable = enable == true && string.IsNullOrEmpty(m_mapScene) == false;
    }

    // MEMBER ACTIONS

    public void OnButton()
    {
        // Both are checked again here so a press without a scene or handler logs an error instead
        // of calling the handler.
        if (string.IsNullOrEmpty(m_mapScene) == true)
        {
            Debug.LogError("NavigateView map missing");
        }
        else if (m_navigateHandler == null)
        {
            Debug.LogError("NavigateView has no delegate");
        }
        else
        {
            m_navigateHandler(m_mapScene);
        }
    }
}
}
