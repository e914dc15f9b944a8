/*
 * Asset holding a lineage's sprite parts, size, radius and trait tunes, together with a static
 * registry of all lineage assets. LoadData loads every asset in the resource folder, indexing each
 * by name and by scope, and a BOTH asset is listed under PLAYER and under CHARACTER. GetLineage
 * and GetLineages read only these tables, so LoadData must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using BipedArmor = SpriteTile.BipedArmor;

namespace Dungeon
{
	public class LineageData : ScriptableObject
	{
		public const string RESOURCE_FOLDER = "Dungeon/Characters/Lineages";

		/// <summary>
		/// Bit flags; BOTH is the two single bits combined.
		/// </summary>
		public enum Scope
		{
			NONE = 0,
			PLAYER = 1<<0,
			CHARACTER = 1<<1,
			BOTH = PLAYER|CHARACTER
		}

		[SerializeField][Header("Use")]
		Scope m_scope;
		[Header("Model")]
		[SerializeField]
		CharacteristicData m_characteristic;
		[SerializeField]
		BipedLineage m_spriteLineage;
		[SerializeField]
		BipedArmor m_spriteBody;
		[SerializeField]
		BipedBoot m_spriteLegs;
		[SerializeField]
		float m_scale = 1;
		[SerializeField]
		float m_breadth = 1;
		[SerializeField]
		float m_radius = 1;
		[SerializeField][Header("Traits")]
		List<TraitTune> m_traitTunes;

		/// <summary>
		/// Filled by LoadData; lookups before it runs find nothing.
		/// </summary>
		static Dictionary<string,LineageData> s_byName = new Dictionary<string,LineageData>();
		static Dictionary<Scope,List<LineageData>> s_byScope = new Dictionary<Scope,List<LineageData>>();

		public Scope scope { get { return m_scope; } }
		public CharacteristicData characteristic { get { return m_characteristic; } }
		public BipedLineage spriteLineage { get { return m_spriteLineage; } }
		public BipedArmor spriteBody { get { return m_spriteBody; } }
		public BipedBoot spriteLegs { get { return m_spriteLegs; } }
		public float scale { get { return m_scale; } }
		public float breadth { get { return m_breadth; } }
		public float radius { get { return m_radius; } }
		
		public static void LoadData()
		{
			LineageData[] data = Resources.LoadAll<LineageData>(RESOURCE_FOLDER);
			foreach(LineageData lineage in data)
			{
				// On a duplicate name, the first asset loaded stays and the others are logged and
				// skipped.
				if(!s_byName.ContainsKey(lineage.name))
				{
					s_byName.Add(lineage.name,lineage);
					
					// A NONE asset is still findable by name but is not listed under any scope.
					if(lineage.scope==Scope.NONE)
					{
						Debug.LogError("Lineage data scope NONE: "+lineage.name);
					}
					else if(lineage.m_scope != Scope.BOTH)
					{
						CacheData(lineage.m_scope,lineage);
					}
					else
					{
						CacheData(Scope.PLAYER,lineage);
						CacheData(Scope.CHARACTER,lineage);
					}
				}
				else Debug.LogError("Duplicate lineage: " + lineage.name);
			}

			// At least one player lineage is expected after loading.
			if(!s_byScope.ContainsKey(Scope.PLAYER))
			{
				Debug.LogError("Missing player lineage");
			}
		}
		public static LineageData GetLineage(string name)
		{
			if(s_byName.ContainsKey(name)) return s_byName[name];
			Debug.LogError("No lineage: " + name);
			return null;
		}
		public static List<LineageData> GetLineages(Scope scope)
		{
			// An unknown scope gets a fresh empty list, which is not stored.
			if(s_byScope.ContainsKey(scope)) return s_byScope[scope];
			Debug.LogError("No lineage: " + scope);
			return new List<LineageData>();
		}

		public void TuneTraits(Attributes tune)
		{
			tune.TuneTraits(m_traitTunes);
		}

		/// <summary>
		/// Creates the scope's list on first use; an asset already in the list is logged and not
		/// added again.
		/// </summary>
		public static void CacheData(Scope scope, LineageData lineage)
		{
			if(!s_byScope.ContainsKey(scope))
			{
				List<LineageData> lineages = new List<LineageData>();
				lineages.Add(lineage);
				s_byScope.Add(scope,lineages);
			}
			else
			{
				List<LineageData> lineages = s_byScope[scope];
				if(!lineages.Contains(lineage)) lineages.Add(lineage);
				else Debug.LogError("Duplicate lineage: "+lineage.name);
			}
		}
	}
}
