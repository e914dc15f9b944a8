/*
 * Asset defining a slime monster with the same shape as other small monsters: a rarity flag, a
 * description, MonsterData stats, a model prefab and a sprite skin. Validate reports the first
 * problem among the prefab, its own check and the skin before deferring to the monster data.
 * InstantiateModel clones the prefab, applies the skin and places it on the small-monster layer.
 */
using UnityEngine;

namespace Dungeon
{
	public class SlimeData : ScriptableObject, MonsterInterface
	{
		[SerializeField] private bool m_scarce = false;
		[SerializeField, TextArea(2, 5)] private string m_description;
		[SerializeField] private MonsterData m_monsterData;

		[Header("Model")]
		[SerializeField] private SlimeModel m_modelPrefab;
		[SerializeField] private SlimeSkin m_spriteSkin;

		// MonsterInterface
		string MonsterInterface.name => name;

		public string key
		{
			// Joins the runtime type name and asset name, e.g. "SlimeData:Ooze".
			get { return GetType().Name + ":" + name; }
		}

		public bool scarce
		{
			get { return m_scarce; }
		}

		public string description
		{
			get { return m_description; }
		}

		public MonsterData data
		{
			get { return m_monsterData; }
		}

		public bool Validate()
		{
			if (m_modelPrefab == null)
			{
				Debug.LogError("SlimeData " + name + " model null");
				return false;
			}
			if (!m_modelPrefab.Validate())
			{
				Debug.LogError("SlimeData " + name + " model invalid");
				return false;
			}
			if (m_spriteSkin == null)
			{
				Debug.LogError("SlimeData " + name + " skin null");
				return false;
			}
			return m_monsterData.Validate(name);
		}

		// MonsterInterface
		public AnimationModel InstantiateModel()
		{
			var model = Instantiate(m_modelPrefab);
			model.SetSkin(m_spriteSkin);
			model.SetLayer(MonsterData.MONSTER_SMALL_LAYER);
			return model;
		}
	}
}
