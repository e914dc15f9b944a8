/*
 * Holds the display setup for resisting one aspect kind and keeps a static lookup from kind to
 * asset. LoadResists fills that lookup from the resources folder. It must run before GetResist,
 * since the lookup starts empty and is filled only there.
 */
using System;
using System.Collections.Generic;
using QuareVia;
using UnityEngine;

namespace Dungeon{
	public class AspectResist : ScriptableObject {
		// CONST
		
			public const string RESOURCE_FOLDER = "Dungeon/Aspects/Resists";
		
		// MEMBERS
		
			[HeaderAttribute("Setup")]
			[SerializeField] private AspectInfo.Kind m_kind;
			[SerializeField] private string m_label;
			[SerializeField] private Sprite m_iconSprite;
			[SerializeField] private float m_textOffsetY;
		
		// INSTANCES
		
			private static Dictionary<AspectInfo.Kind, AspectResist> s_data = new Dictionary<AspectInfo.Kind, AspectResist>();

		// ACCESSORS
		
			public AspectInfo.Kind kind{
				get { return m_kind;}
			}

			public string label{
				get { return m_label;}
			}
			
			public Sprite iconSprite{
				get { return m_iconSprite;}
			}
			
			public float textOffsetY{
				get { return m_textOffsetY;}
			}
		
		// INSTANCES
		
			public static void LoadResists(){
				AspectResist[] resists = Resources.LoadAll<AspectResist>(RESOURCE_FOLDER);
				
				foreach(AspectResist r in resists){
					// NONE and duplicate kinds are logged and skipped, so the first asset loaded
					// for a kind is the one kept.
					if(r.kind == AspectInfo.Kind.NONE){
						Debug.LogError("Aspect resist kind NONE");
					} else if(!s_data.ContainsKey(r.kind)){
						s_data.Add(r.kind, r);
					} else {
						Debug.LogError("Duplicate aspect resist: " + r.kind);
					}
				}
				
				// Checks every kind except NONE, so a missing asset is reported at load time
				// instead of at lookup.
				foreach(AspectInfo.Kind k in Enum.GetValues(typeof(AspectInfo.Kind))){
					if(k != AspectInfo.Kind.NONE && !s_data.ContainsKey(k)){
						Debug.LogError("Missing aspect resist: " + k);
					}
				}
			}
			
			/// <summary>
			/// NONE yields null quietly; any other kind not loaded yields null with an error
			/// logged.
			/// </summary>
			public static AspectResist GetResist(AspectInfo.Kind kind){
				if(kind == AspectInfo.Kind.NONE){
					return null;
				}
				
				if(s_data.ContainsKey(kind)){
					return s_data[kind];
				}
				
				Debug.LogError("No aspect resist: " + kind);
					return null;
			}
	}
}
