/*
 * Assets describing a troop: one leader plus henchman groups, each with a count range.
 * AddListItems lists only the leader for a level and warns when the leader's data level differs.
 * AddMonsters builds a spawn group from the leader followed by a random number of each henchman.
 * Slots hold plain ScriptableObject references, so an entry that does not implement
 * MonsterInterface is logged and skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
	[Serializable]
	public class TroopHenchman
	{
		[SerializeField] private int m_minimum;
		[SerializeField] private int m_maximum;
		[SerializeField] private ScriptableObject m_henchman;

		public void AddHenchmen(List<MonsterInterface> items)
		{
			if (m_henchman is MonsterInterface)
			{
				var henchman = m_henchman as MonsterInterface;

				// The minimum must be at least 0, and the maximum at least 1 and not below the
				// minimum; otherwise no henchmen are added.
				if (m_minimum < 0 || m_maximum < 1 || m_maximum < m_minimum)
				{
					Debug.LogError("Henchman random range invalid: " + m_henchman.name);
					return;
				}

				// The integer Range excludes its upper bound, hence the +1: minimum 1 and maximum
				// 3 yield 1, 2 or 3 copies of the same henchman.
				var randomHenchmen = UnityEngine.Random.Range(m_minimum, m_maximum + 1);
				for (int i = 0; i < randomHenchmen; ++i)
				{
					items.Add(henchman);
				}
			}
			else
			if (m_henchman != null)
			{
				Debug.LogError("Henchman MonsterInterface missing: " + m_henchman.name);
			}
			else
			{
				Debug.LogError("Henchman MonsterInterface empty");
			}
		}
	}

	public class TroopData : ScriptableObject
	{
		[SerializeField] private ScriptableObject m_leader;
		[SerializeField] private List<TroopHenchman> m_henchmen;

		public void AddListItems(int level, List<MonsterInterface> items)
		{
			if (m_leader is MonsterInterface)
			{
				var leader = m_leader as MonsterInterface;
				items.Add(leader);
				if (leader.data.level != level)
				{
					Debug.LogWarning("Leader MonsterInterface level mismatch: " + leader.name + " != " + level);
				}
			}
			else
			if (m_leader != null)
			{
				Debug.LogError("Leader MonsterInterface missing: " + m_leader.name);
			}
			else
			{
				Debug.LogError("Leader MonsterInterface empty");
			}
		}

		public void AddMonsters(List<MonsterInterface> monsters)
		{
			if (m_leader is MonsterInterface)
			{
				monsters.Add(m_leader as MonsterInterface);
			}
			else
			if (m_leader != null)
			{
				Debug.LogError("Leader MonsterInterface missing: " + m_leader.name);
			}
			else
			{
				Debug.LogError("Leader MonsterInterface empty");
			}

			// Henchmen are still added when the leader slot fails.
			for (int i = 0; i < m_henchmen.Count; ++i)
			{
				m_henchmen[i].AddHenchmen(monsters);
			}
		}
	}
}
