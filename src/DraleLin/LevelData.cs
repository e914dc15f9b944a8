using UnityEngine;

namespace DraleLin
{
//tilestack defining the background and soft walls
//edge colliders store positions around playable level for faster lookup
//multiple blocks in a level compress memory usage (MVC only) and allow for load on demand, sideways scrolling...etc

[System.Serializable]
public class LevelData
{
	[Header("Level")]
	[SerializeField]	private TileStack	m_tileStack;		//tile stack used for graphics (non-xml) 
	/// <summary>
	/// Edge tiles and cells pad the playable level, holding the edge colliders used for lookups.
	/// </summary>
	[SerializeField]	private int			m_edgeTiles;		//tile around edge of level
	[SerializeField]	private int			m_edgeCells;		//cells around edge of level
	/// <summary>
	/// Block sizes are in cells; a power of 2 is preferred.
	/// </summary>
	[SerializeField]	private int			m_blockWidth;		//number of cells in horizontal blocks (prefer to be power of 2)
	[SerializeField]	private int			m_blockHeight;		//number of cells in vertical blocks (prefer to be power of 2)

	public TileStack 	tileStack					{ get { return m_tileStack; } }
	public int			edgeTiles					{ get { return m_edgeTiles; } }
	public int			edgeCells					{ get { return m_edgeCells; } }
	public int 			blockWidth					{ get { return m_blockWidth; } }
	public int 			blockHeight					{ get { return m_blockHeight; } }
}

}
