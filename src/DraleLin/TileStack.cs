using UnityEngine;

namespace DraleLin
{
/// <summary>
/// Same-sized submaps drawn over each other, submap i at depth i with its name as sorting layer,
/// plus a roles map whose tiles index the role set. A template stack is also cut into square
/// blocks of blockSize cells, blockWidth blocks a row from the lower left; the last edge tiles
/// of those blocks are the level's edge blocks.
/// </summary>
public class TileStack : ScriptableObject
{
	[SerializeField]	private TileSet		m_tileSet;		//sprites of the submaps' tiles
	[SerializeField]	private TileMap[]	m_submaps;
	[SerializeField]	private TileMap		m_roles;
	[SerializeField]	private RoleSet		m_roleSet;
	[SerializeField]	private int			m_blockSize;	//cells a side of a template block

	public TileSet		tileSet			{ get { return m_tileSet; } }
	public int			cellWidth		{ get { return m_submaps[0].cellWidth; } }
	public int			cellHeight		{ get { return m_submaps[0].cellHeight; } }
	public int			submapCount		{ get { return m_submaps.Length; } }
	public TileMap		roles			{ get { return m_roles; } }
	public RoleSet		roleSet			{ get { return m_roleSet; } }
	public int			blockSize		{ get { return m_blockSize; } }
	public int			blockWidth		{ get { return cellWidth/m_blockSize; } }
	public int			blockCount		{ get { return blockWidth*(cellHeight/m_blockSize); } }

	public TileMap GetSubmap(int index)
	{
		return m_submaps[index];
	}

	/// <summary>
	/// Fills bitsPerSubmap with the cell at cellIndex (x + y*cellWidth) of every submap.
	/// </summary>
	public void GetSubmapBits(int cellIndex, ref TileMap.Bits[] bitsPerSubmap)
	{
		for(int i=0; i<m_submaps.Length; ++i) {
			bitsPerSubmap[i] = m_submaps[i].GetBits(cellIndex);
		}
	}

	/// <summary>
	/// Makes this an empty stack of the given size with the template's tile set, role set, block
	/// size and submap names.
	/// </summary>
	public void InitializeStack(TileStack template, int cellWidth, int cellHeight)
	{
		m_tileSet = template.m_tileSet;
		m_roleSet = template.m_roleSet;
		m_blockSize = template.m_blockSize;
		m_submaps = new TileMap[template.submapCount];
		for(int i=0; i<m_submaps.Length; ++i) {
			m_submaps[i] = new TileMap(template.m_submaps[i].name, cellWidth, cellHeight);
		}
		m_roles = new TileMap(template.m_roles.name, cellWidth, cellHeight);
	}
}

}
