using UnityEngine;

namespace DraleLin
{
/// <summary>
/// A one-pixel-a-cell picture of a level, clear until cells are visited. Visited cells are
/// coloured in the texture and shown together by ApplyVisitedCells.
/// </summary>
public class TileMiniMap
{
	Texture2D	m_texture;
	Sprite		m_sprite;

	public TileMiniMap(TileStack stack)
	{
		m_texture = new Texture2D(stack.cellWidth, stack.cellHeight);
		for(int y=0; y<m_texture.height; ++y) {
			for(int x=0; x<m_texture.width; ++x) {
				m_texture.SetPixel(x, y, Color.clear);
			}
		}
		m_texture.Apply();
		m_sprite = Sprite.Create(m_texture, new Rect(0, 0, m_texture.width, m_texture.height), new Vector2(0.5f, 0.5f));
	}

	public Sprite	sprite		{ get { return m_sprite; } }
	public int		width		{ get { return m_texture.width; } }
	public int		height		{ get { return m_texture.height; } }

	public void SetVisitedCell(int x, int y, Color color)
	{
		m_texture.SetPixel(x, y, color);
	}

	public void ApplyVisitedCells()
	{
		m_texture.Apply();
	}
}

}
