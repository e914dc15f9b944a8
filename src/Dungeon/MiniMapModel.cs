/*
 * A popup that shows a minimap image built from a tile stack, with a scroll view and a cursor.
 * Initialize must run first, because the cursor setter and SetPosition read the map's size from
 * m_miniMap.
 */
#region Imports

using UnityEngine;
using UnityEngine.UI;

using QuareVia;
using DraleLin;

#endregion
namespace Dungeon
{
public class MiniMapModel : PopupModel
{
    // MEMBER DATA
    [Header("MiniMap")]
    [SerializeField]
    private Image m_mapImage = null;
    [SerializeField]
    private ScrollRect m_mapScroll = null;
    [SerializeField]
    private Image m_mapCursor = null;

    private TileMiniMap m_miniMap;

    // PROPERTIES

    public TileMiniMap miniMap { get { return m_miniMap; } }
    public Int2 miniMapTransform
    {
        // The image is centered, so tile x maps to x - width/2 + 0.5, the center of that cell;
        // with width 64, x 0 gives -31.5.
        set { m_mapCursor.rectTransform.localPosition = new Vector3(value.x - m_miniMap.width / 2.0f + 0.5f, value.y - m_miniMap.height / 2.0f + 0.5f, 0.0f); }
    }

    // MEMBER METHODS

    public void Initialize(string heading, TileStack tileStack)
    {
        InitializeHeading(heading, null, Close.YES);
        m_miniMap = new TileMiniMap(tileStack);
        m_mapImage.sprite = m_miniMap.sprite;
        m_mapImage.rectTransform.sizeDelta = new Vector2(m_miniMap.width, m_miniMap.height);
    }

    public void SetPosition(Int2 position)
    {
        // Turns the distance from the map's center into a normalized scroll position, so the
        // center gives 0.5; the result is not clamped here.
        m_mapScroll.horizontalNormalizedPosition = (position.x - m_miniMap.width / 2.0f) / 216.0f + 0.5f;
        m_mapScroll.verticalNormalizedPosition = (position.y - m_miniMap.height / 2.0f) / 276.0f + 0.5f;
    }
}
}
