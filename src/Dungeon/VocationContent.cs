/*
 * Pairs a vocation asset with a fixed list of stores; vocation returns the asset's name, and
 * AppendStores adds every store to the caller's list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	[System.Serializable]
	public class VocationContent
	{
		[Header("Content")]
	    [SerializeField]
	    private VocationData m_vocation;
	    [SerializeField]
	    private List<ScriptableObject> m_stores;
	
		public string vocation
		{
			get
			{
				return m_vocation.name;
			}
		}
		
		public void AppendStores(List<ScriptableObject> stores)
		{
			foreach (ScriptableObject store in m_stores)
			{
				stores.Add(store);
			}
		}
	}
}
