/*
 * Asset describing a graded monster roster: an ordered list of level entries, each with an
 * experience value, an experience budget and monsters, plus weighted spawn chances that shift the
 * level. Lookups by level log an out-of-range level and clamp it to the list's bounds. GetMonster
 * draws one spawn chance by weight from those whose shifted level has monsters within the caller's
 * experience budget.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
	public class MonsterList : ScriptableObject, MonsterListInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Monsters";

		[SerializeField] private string m_listName;
		[SerializeField] private float m_healthTuneScale;
		[SerializeField] private List<MonsterLevelList> m_levels;
		[SerializeField] private List<MonsterSpawnChance> m_spawnChances;

		// MonsterListInterface
		string MonsterListInterface.name => name;

		// MonsterList
		public int experienceMin
		{
			get
			{
				// Experience of the first level entry, or 0 when there are no levels.
				return m_levels.Count > 0 ? m_levels[0].experience : 0;
			}
		}

		public string listName
		{
			get { return m_listName; }
		}

		public List<MonsterInterface> GetListItems()
		{
			var items = new List<MonsterInterface>();
			for (int i = 0; i < m_levels.Count; ++i)
			{
				var level = m_levels[i];
				// Each level entry appends its items, passing its own index as the level.
				level.AddListItems(i, items);
			}
			return items;
		}

		public int GetExperience(int level)
		{
			var max = m_levels.Count - 1;
			if (level < 0 || level >= m_levels.Count)
			{
				Debug.LogError("Experience level clamped [0-" + max + "]: " + level);
			}
			// With 4 levels, level 7 reads entry 3 and level -1 reads entry 0.
			level = Mathf.Clamp(level, 0, max);
			return m_levels[level].experience;
		}

		public int GetExperienceBudget(int level)
		{
			var max = m_levels.Count - 1;
			if (level < 0 || level >= m_levels.Count)
			{
				Debug.LogError("Experience budget level clamped [0-" + max + "]: " + level);
			}
			level = Mathf.Clamp(level, 0, max);
			return m_levels[level].experienceBudget;
		}

		public void TuneDifficulty(Attributes attributes, int tune)
		{
			// Health is tuned by tune × current health × scale, truncated to int: tune 2, health
			// 50 and scale 0.1 give 10. The five stats get tune, and the two damage traits get
			// tune/2 by integer division, so tune 1 gives them 0.
			if (tune == 0) return;
			var health = attributes.GetTrait(TraitInfo.Kind.HEALTH);
			attributes.TuneTrait(TraitInfo.Kind.HEALTH, (int)(tune * health * m_healthTuneScale));
			attributes.TuneTrait(TraitInfo.Kind.COMBAT, tune);
			attributes.TuneTrait(TraitInfo.Kind.AIM, tune);
			attributes.TuneTrait(TraitInfo.Kind.MAGIC, tune);
			attributes.TuneTrait(TraitInfo.Kind.DEFENSE, tune);
			attributes.TuneTrait(TraitInfo.Kind.DISPEL, tune);
			attributes.TuneTrait(TraitInfo.Kind.DAMAGE_HEALTH, tune / 2);
			attributes.TuneTrait(TraitInfo.Kind.DAMAGE_MAGIC, tune / 2);
		}

		public MonsterInterface GetMonster(int level, int experienceBudget, out int experience)
		{
			var max = m_levels.Count - 1;
			if (level < 0 || level >= m_levels.Count)
			{
				Debug.LogError("Experience budget level clamped [0-" + max + "]: " + level);
			}

			var validChances = new List<MonsterSpawnChance>();
			var chanceSum = 0;

			// Calculate valid spawn chances
			for (int i = 0; i < m_spawnChances.Count; ++i)
			{
				var monsterChance = m_spawnChances[i];
				// A chance qualifies when its clamped level has monsters and that level's
				// experience fits the budget; its weight then joins the sum.
				var monsterLevel = Mathf.Clamp(level + monsterChance.levelAdjust, 0, max);
				var monsterList = m_levels[monsterLevel];
				if (monsterList.monsters > 0 && monsterList.experience <= experienceBudget)
				{
					validChances.Add(monsterChance);
					chanceSum += monsterChance.chance;
				}
			}

			if (validChances.Count < 1)
			{
				experience = 0;
				return null;
			}

			// The integer Random.Range returns 0..chanceSum-1. Subtracting weights until the value
			// goes negative picks a chance, so weights 3 and 1 send draws 0-2 to the first and 3
			// to the second.
			int chanceRandom = UnityEngine.Random.Range(0, chanceSum);
			for (int i = 0; i < validChances.Count; ++i)
			{
				var monsterChance = validChances[i];
				chanceRandom -= monsterChance.chance;
				if (chanceRandom < 0)
				{
					var monsterLevel = Mathf.Clamp(level + monsterChance.levelAdjust, 0, max);
					return m_levels[monsterLevel].GetMonster(out experience);
				}
			}
			Debug.LogError("Get monster chance failed");
			experience = 0;
			return null;
		}
	}
}
