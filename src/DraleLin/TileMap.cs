using System;
using UnityEngine;
using QuareVia;

namespace DraleLin
{
/// <summary>
/// One layer of a tile stack: cellWidth by cellHeight cells stored row by row from the lower
/// left, index x + y*cellWidth. Each cell is packed as in Bits: the tile in the low 11 bits and
/// the rotation in fifths of a degree above them, so an unrotated cell is just its tile number.
/// Tile 2047 (EMPTY_TILE) is the empty cell.
/// </summary>
[Serializable]
public class TileMap
{
	public const uint EMPTY_TILE = 2047;

	/// <summary>
	/// Block rotation, counterclockwise as the cell rotation.
	/// </summary>
	public enum Rotation
	{
		ANGLE_0,
		ANGLE_90,
		ANGLE_180,
		ANGLE_270,
	}

	public struct Cell
	{
		public uint tile;
		public float rotation;

		public Cell(uint tile, float rotation)
		{
			this.tile = tile;
			this.rotation = rotation;
		}
	}

	/// <summary>
	/// A cell packed into one uint. Rotation is kept in 0..360 to a fifth of a degree.
	/// </summary>
	public struct Bits
	{
		uint m_bits;

		public Bits(uint tile, float rotation)
		{
			m_bits = (tile & EMPTY_TILE) | ((uint)Mathf.Round(Mathf.Repeat(rotation, 360) * 5) << 11);
		}

		internal Bits(uint bits)
		{
			m_bits = bits;
		}

		public uint tile { get { return m_bits & EMPTY_TILE; } }
		public float rotation { get { return (m_bits >> 11) / 5f; } }
		public Cell cell { get { return new Cell(tile, rotation); } }
		internal uint bits { get { return m_bits; } }
	}

	[SerializeField]	private string	m_name;			//sorting layer of the submap's sprites
	[SerializeField]	private int		m_cellWidth;
	[SerializeField]	private int		m_cellHeight;
	[SerializeField]	private uint[]	m_cells;		//packed Bits, row by row

	/// <summary>
	/// An empty map of the given size.
	/// </summary>
	public TileMap(string name, int cellWidth, int cellHeight)
	{
		m_name = name;
		m_cellWidth = cellWidth;
		m_cellHeight = cellHeight;
		m_cells = new uint[cellWidth*cellHeight];
		for(int i=0; i<m_cells.Length; ++i) {
			m_cells[i] = EMPTY_TILE;
		}
	}

	public string	name			{ get { return m_name; } }
	public int		cellWidth		{ get { return m_cellWidth; } }
	public int		cellHeight		{ get { return m_cellHeight; } }

	public Cell GetCell(int x, int y)
	{
		return new Bits(m_cells[x + y*m_cellWidth]).cell;
	}

	internal Bits GetBits(int cellIndex)
	{
		return new Bits(m_cells[cellIndex]);
	}

	/// <summary>
	/// Copies the cells of sourceRect in source to this map with their lower-left corner at
	/// (destX, destY), turned counterclockwise by rotation about the block: each cell moves to
	/// its turned place and its own rotation grows by the same angle. For a turn of 90 a source
	/// cell (i, j) of the block lands at (height-1-j, i).
	/// </summary>
	public void CopyBlock(int destX, int destY, Rotation rotation, TileMap source, IntRect sourceRect)
	{
		int w = sourceRect.width, h = sourceRect.height;
		float angle = 90f*(int)rotation;
		for(int j=0; j<h; ++j) {
			for(int i=0; i<w; ++i) {
				int x, y;
				switch(rotation) {
				default:
				case Rotation.ANGLE_0: x = i; y = j; break;
				case Rotation.ANGLE_90: x = h-1-j; y = i; break;
				case Rotation.ANGLE_180: x = w-1-i; y = h-1-j; break;
				case Rotation.ANGLE_270: x = j; y = w-1-i; break;
				}
				Cell cell = source.GetCell(sourceRect.x + i, sourceRect.y + j);
				m_cells[destX + x + (destY + y)*m_cellWidth] = new Bits(cell.tile, cell.rotation + angle).bits;
			}
		}
	}
}

}
