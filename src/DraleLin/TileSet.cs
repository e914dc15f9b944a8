using System;
using UnityEngine;

namespace DraleLin
{
/// <summary>
/// The tiles a stack's cells index: a sprite each, drawn opaque or not, blocking or not.
/// </summary>
public class TileSet : ScriptableObject
{
	[Serializable]
	public struct Tile
	{
		[SerializeField]	private Sprite	m_sprite;
		[SerializeField]	private bool	m_useNonTransparent;	//drawn with the opaque material
		[SerializeField]	private bool	m_useCollider;			//sets the cell's collider bit at its depth

		public Sprite	sprite				{ get { return m_sprite; } }
		public bool		useNonTransparent	{ get { return m_useNonTransparent; } }
		public bool		useCollider			{ get { return m_useCollider; } }
	}

	[SerializeField]	private Tile[]	m_tiles;

	public int tileCount { get { return m_tiles.Length; } }

	public Tile GetTileData(int index)
	{
		return m_tiles[index];
	}
}

}
