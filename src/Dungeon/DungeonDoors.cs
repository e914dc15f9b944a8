using UnityEngine;

namespace Dungeon
{
	/// <summary>
	/// Simple structure to hold door sprites and the minimum level required to open.
	/// </summary>
	[System.Serializable]
	public class DungeonDoors
	{
		/// <summary>
		/// The lowest player level at which this door may be opened.
		/// </summary>
		[SerializeField]
		private int m_levelMin;

		[SerializeField]
		private Sprite m_openSprite;

		[SerializeField]
		private Sprite m_closedSprite;

		#region properties
		public int levelMin
		{
			get
			{
				return m_levelMin;
			}
		}

		public Sprite openSprite
		{
			get
			{
				return m_openSprite;
			}
		}

		public Sprite closedSprite
		{
			get
			{
				return m_closedSprite;
			}
		}
		#endregion
	}
}
