/*
 * Builds a list of stores for a level. LevelContent adds its fixed stores first, then each
 * RangeContent in order adds random plunder drawn by level from the common or scarce pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	[System.Serializable]
	public class RangeContent
	{
		[SerializeField]
		[Header("Level")]
	    private int m_level;
		[SerializeField]
	    private float m_chance;
		[SerializeField]
		private bool m_scarce;
		
		public void AppendStores(List<ScriptableObject> stores)
		{
			LevelPlunder.Include include = m_scarce ? LevelPlunder.Include.SCARCE : LevelPlunder.Include.COMMON;
			
			// Each whole unit of m_chance is a guaranteed draw and the fraction is one last random
			// draw. For 2.3, it draws at 2.3 and 1.3, then at 0.3 only if a random value in 0..1
			// is at most 0.3. A null draw adds nothing.
			for (float remaining = m_chance; remaining > 0.0f; remaining--)
			{
				// use chance on this loop iteration
				if ((remaining >= 1.0f) || (remaining >= Random.Range(0.0f, 1.0f)))
				{
					ScriptableObject content = LevelPlunder.GetRandomPlunder(m_level, include);
					if (content != null)
					{
						stores.Add(content);
					}
				}
			}
		}
	}
	
	[System.Serializable]
	public class LevelContent
	{
		[SerializeField]
		[Header("Treasure")]
		private List<ScriptableObject> m_stores;
		[SerializeField]
		private List<RangeContent> m_levelRange;

		public void AppendStores(string vocation, List<ScriptableObject> stores)
		{
			foreach (ScriptableObject store in m_stores)
			{
				stores.Add(store);
			}
			
			foreach (RangeContent range in m_levelRange)
			{
				range.AppendStores(stores);
			}
		}
	}
}
