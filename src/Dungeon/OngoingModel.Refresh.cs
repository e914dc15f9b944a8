#region Imports

using UnityEngine;

#endregion
namespace Dungeon
{
public partial class OngoingModel : MonoBehaviour
{
    // MEMBER METHODS

    /// <summary>
    /// Shows the effect's icon and label; an empty slot (null effect) hides the whole widget.
    /// </summary>
    private void Refresh()
    {
        gameObject.SetActive(m_ongoing != null);
        if (m_ongoing != null)
        {
            m_image.sprite = m_ongoing.info.iconSprite;
            m_text.text = m_ongoing.info.label;
        }
    }
}
}
