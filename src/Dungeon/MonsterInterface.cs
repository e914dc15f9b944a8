/*
 * Common contract for monster asset kinds; the two ScriptableObject types differ only in model and
 * skin classes and in render layer. Validate logs the first missing piece it finds in model, then
 * skin, then monster data, and InstantiateModel makes a skinned copy of the model prefab.
 */
using UnityEngine;

namespace Dungeon
{
	public interface MonsterInterface
	{
		string name { get; }
		string key { get; }
		bool scarce { get; }
		string description { get; }
		MonsterData data { get; }
		bool Validate();
		AnimationModel InstantiateModel();
	}

	public class ArachnidData : ScriptableObject, MonsterInterface
	{
		[SerializeField]
		bool m_scarce = false;
		[SerializeField][TextArea(2,5)]
		string m_description;

		[SerializeField]
		MonsterData m_monsterData;
		
		[SerializeField][Header("Model")]
		ArachnidModel m_modelPrefab;
		[SerializeField]
		ArachnidSkin m_spriteSkin;
		
		/// <summary>
		/// Type name and asset name joined by a colon, so same-named assets of different kinds get
		/// different keys.
		/// </summary>
		public string key { get { return GetType().Name+":"+name; } }
		public bool scarce { get { return m_scarce; } }
		public string description { get { return m_description; } }
		public MonsterData data { get { return m_monsterData; } }

		/// <summary>
		/// Returns true only when the model and skin checks pass and the monster data validates.
		/// </summary>
		public bool Validate()
		{
			if(m_modelPrefab == null) Debug.LogError("ArachnidData " + name + " model null");
			else if(!m_modelPrefab.Validate()) Debug.LogError("ArachnidData " + name + " model invalid");
			else if(m_spriteSkin==null) Debug.LogError("ArachnidData " + name + " skin null");
			else return m_monsterData.Validate(name);
			return false;
		}
		public AnimationModel InstantiateModel()
		{
			ArachnidModel model = Instantiate(m_modelPrefab);
			model.SetSkin(m_spriteSkin);
			// Arachnid models use the small monster layer; biped models use the medium one.
			model.SetLayer(MonsterData.MONSTER_SMALL_LAYER);
			return model;
		}

		/// <summary>
		/// Exposes the asset's Object name through the interface.
		/// </summary>
		string MonsterInterface.name { get { return base.name; } }
	}
	
	public class BipedData : ScriptableObject, MonsterInterface
	{
		[SerializeField]
		bool m_scarce = false;
		[SerializeField][TextArea(2,5)]
		string m_description;
		
		[SerializeField]
		MonsterData m_monsterData;
		
		[SerializeField][Header("Model")]
		BipedModel m_modelPrefab;
		[SerializeField]
		BipedSkin m_spriteSkin;
		
		public string key { get { return GetType().Name+":"+name; } }
		public bool scarce { get { return m_scarce; } }
		public string description { get { return m_description; } }
		public MonsterData data { get { return m_monsterData; } }

		public bool Validate()
		{
			if(m_modelPrefab == null) Debug.LogError("BipedData " + name + " model null");
			else if(!m_modelPrefab.Validate()) Debug.LogError("BipedData " + name + " model invalid");
			else if(m_spriteSkin==null) Debug.LogError("BipedData " + name + " skin null");
			else return m_monsterData.Validate(name);
			return false;
		}
		public AnimationModel InstantiateModel()
		{
			BipedModel model = Instantiate(m_modelPrefab);
			model.SetSkin(m_spriteSkin,MonsterData.MONSTER_MEDIUM_LAYER);
			return model;
		}

		string MonsterInterface.name { get { return base.name; } }
	}
}
