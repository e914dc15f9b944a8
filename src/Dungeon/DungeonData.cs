/*
 * Holds the settings of one dungeon: an access level range, the level data and content to load,
 * and a boss list with a percent chance. LoadLevel must run first, because it points the tile
 * engine at the given camera and keeps the returned TileStack. PopulateLevel then hands plunder
 * stores to Stash and passes monster settings and any chosen bosses to Monster.SetMonsters.
 */
using UnityEngine;
using DraleLin;
using System.Collections.Generic;

namespace Dungeon
{
	public class DungeonData : ScriptableObject 
	{
		public const string RESOURCE_FOLDER = "Dungeon/Dungeons";

		[Header("Access")]
		[SerializeField] int m_levelMin = 0;
		[SerializeField] int m_levelMax = 0;

		[Header("Dungeon")]
		[SerializeField] LevelData m_loadData = null;
		[SerializeField] LevelContent m_loadContent = null;

		[Header("Bosses")]
		[SerializeField] int m_bossChance = 0;
		[SerializeField] List<TroopData> m_bosses = null;

		TileStack m_loadedStack = null;

		public int levelMin { get { return m_levelMin; } }
		public int levelMax { get { return m_levelMax; } }
		public TileStack loadedStack { get { return m_loadedStack; } }
		
		public void LoadLevel(Camera camera)
		{
			SpriteTile.Tile.SetCamera(new Camera[] { camera }, 2);
			m_loadedStack = SpriteTile.Tile.LoadLevel(m_loadData);
		}
		
		/// <summary>
		/// Needs m_loadContent and m_bosses assigned, since both are used without null checks.
		/// </summary>
		public void PopulateLevel(Player player)
		{
			//StoreData: Plunder
			List<ScriptableObject> plunder = new List<ScriptableObject>();
			m_loadContent.AppendStores(player.vocationData.name, plunder);
			Stash.SetPlunder(plunder);

			//TroopData: Bosses
			List<MonsterInterface> bosses = new List<MonsterInterface>();
			if (m_bosses.Count > 0)
			{
				if (m_bossChance > 0)
				{
					// Random.Range with int arguments returns 0 to 99, so a chance of 25 passes on
					// 25 of the 100 values.
					if (Random.Range(0, 100) < m_bossChance)
					{
						TroopData boss = m_bosses[Random.Range(0, m_bosses.Count)];
						boss.AddMonsters(bosses);
					}
				}
				else Debug.LogError("Boss chance zero for dungeon: " + name);
			}
			// Monster level follows the player up to levelMax. A level-12 player in a dungeon with
			// levelMax 8 gets level-8 monsters.
			int monsterLevel = Mathf.Clamp(player.level, 0, levelMax);
			Monster.SetMonsters(player.level, monsterLevel, bosses);
		}
	}
}
