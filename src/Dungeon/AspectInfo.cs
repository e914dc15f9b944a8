/*
 * Describes one aspect as an editor-configured asset: its kind, level, label, magic flag, icon and
 * text offset. It can also carry an ongoing block that makes the aspect last over several ticks.
 * Callers read everything through read-only accessors. The ongoing block is handed out only when
 * its duration is positive.
 */
using QuareVia;
using UnityEngine;

namespace Dungeon{
	public class AspectInfo : ScriptableObject {
		// CONST
		
			public const string RESOURCE_FOLDER = "Dungeon/Aspects";
		
		// TYPES
		
			public enum Kind{
				NONE,
				POISON,
				FIRE,
				FROST,
				SHOCK,
				FORCE,
				HEALTH,
				ACID,
				ROT,
				LIGHT,
				SHIELD,
				RESTRAIN,
				STUN,
				TAUNT,
				BLOCK
			}
		
		// MEMBERS
		
			[HeaderAttribute("Setup")]
		
			[SerializeField] private Kind m_kind;
			[SerializeField] private int m_level;
			[SerializeField] private string m_label;
			[SerializeField] private bool m_magic;
			[SerializeField] private Sprite m_iconSprite;
			[SerializeField] private float m_textOffsetY;
		

			[HeaderAttribute("Ongoing")]
			[SerializeField] private AspectOngoingData m_ongoingData;
		
		// ACCESSORS
		
			public Kind kind{
				get { return m_kind;}
			}
	
			public int level{
				get { return m_level;}
			}
		
			public string label{
				get { return m_label;}
			}
			
			public bool magic{
				get { return m_magic;}
			}

			public Sprite iconSprite{
				get { return m_iconSprite;}
			}
		
			public float textOffsetY{
				get { return m_textOffsetY;}
			}
		
			/// <summary>
			/// Reads the duration test straight from the serialized block, so it works even when
			/// ongoingData below returns null.
			/// </summary>
			public bool isOngoing{get{ return m_ongoingData.isOngoing;}}

			public AspectOngoingData ongoingData{
				// Returns null instead of the block for a non-ongoing aspect, so a null check
				// doubles as the ongoing test.
				get {return isOngoing? m_ongoingData : null;}
			}
			
			/// <summary>
			/// True for every kind except NONE and HEALTH; e.g. FIRE gives true and HEALTH gives
			/// false.
			/// </summary>
			public bool slotDisplay{
				get {
					return (m_kind != Kind.NONE
					        && m_kind != Kind.HEALTH
					        );
				}
			}
	}	
}
