/*
 * Draws a two-part bar from pooled sprites: a white background and a colored bar parented to it.
 * Acquire builds and initializes one. SetFill stretches the bar's x scale from 0 to BAR_FRACTION
 * as fill goes from 0 to 1. Release returns the background to its pool and drops both references.
 * After Release, the accessors and SetFill log errors.
 */
using UnityEngine;
using QuareVia;

namespace Dungeon {
	public class StatBar{
		// MEMBERS

			private const string STAT_LAYER = "Top";

			private const int STAT_BACK_ORDER = 1;
			private const int STAT_BAR_ORDER = 2;

			/// <summary>
			/// Bar x scale at full fill; fill 0.5 gives 1.8125.
			/// </summary>
			private const float BAR_FRACTION = 3.625f;
			
			SpriteCache m_stat;
			SpriteCache m_bar;
			
			float m_fill;
		
	
		// ACCESSORS
	
			public bool initialized{get{ return (m_stat != null && m_bar != null);}}
			/// <summary>
			/// When uninitialized, these getters log and still return m_stat or dereference it, and
			/// the parent setter does nothing.
			/// </summary>
			public ContainerCache container{get{ Usable(); return m_stat;}}

			public ContainerCache parent {
				get{ Usable(); return m_stat.parent;}
				set{ if(Usable()){ m_stat.parent = value;}}
			}

		
		// CREATION

			private StatBar(){
			}

			/// <summary>
			/// The constructor is private, so this is the only way to get a StatBar; it always
			/// comes back initialized with an empty bar.
			/// </summary>
			public static StatBar Acquire(Vector3 pos, Color color, ContainerCache parent){
				
				StatBar output = new StatBar();
				output.Initialize(pos, color, parent);

				return output;
			}

			private void Initialize(Vector3 pos, Color color, ContainerCache parent){
				
				// Pieces that already exist are kept, and only the bar's sprite, color and fill
				// are set again.
				if(initialized){
					Debug.LogWarning("StatBar already initialized");
				}

				// CREATE STAT PIECE

					if(m_stat == null){
						m_stat = SpriteCache.SpritePool.TakeFrom("Stat", parent);
						
						m_stat.Set(
							Master.instance.statBackSprite,
							SpriteTile.Tile.defaultMaterial,
							Color.white,
							STAT_LAYER,
							STAT_BACK_ORDER
						);
						
						m_stat.Set(
							pos, Vector3.zero, Vector3.one,
							BoolActive.ACTIVE
						);
					}

				// CREATE BAR PIECE

					if(m_stat != null && m_bar == null){
						// Taken with the background as parent, which is why Release only releases
						// m_stat.
						m_bar = SpriteCache.SpritePool.TakeFrom("Bar", m_stat);
						
						m_bar.Set(
						       new Vector3(-0.453f, 0.0f, 0.0f),
						       Vector3.zero, Vector3.one,
						       BoolActive.ACTIVE
						);
					}
					
				// (RE)INITIALIZE BAR PIECE
				
					if(m_bar != null){
						m_bar.Set(
						       Master.instance.statBarSprite,
						       SpriteTile.Tile.defaultMaterial,
						       color,
						       STAT_LAYER,
						       STAT_BAR_ORDER
						);
						
						// A new or re-initialized bar starts empty, with zero x scale.
						m_fill = 0.0f;
						m_bar.scale = new Vector3(m_fill * BAR_FRACTION, 1f, 1f);
					}
			}

			public void Release(){
				if(!initialized){
					Debug.LogWarning("StatBar already uninitialized");
				}

				// Nulling both makes initialized false, so later calls log errors instead of
				// touching released sprites.
				if(m_stat != null){
					m_stat.Release();
					m_stat = null;
					m_bar = null;
				}
			}

		// MANIPULATION

			public void SetFill(float fill){
				if(initialized){
					// Out-of-range values are clamped, e.g. 1.4 becomes 1 and a scale of 3.625;
					// the scale is reassigned only when the clamped value changes.
					fill = Mathf.Clamp(fill, 0.0f, 1.0f);
					if(m_fill != fill){
						m_fill = fill;
						m_bar.scale = new Vector3(m_fill * BAR_FRACTION, 1f, 1f);
					}
				} else {
					Debug.LogError("StatBar uninitialized");
				}
			}

		// UTILITY

			private bool Usable(){
				if(initialized){
					return true;
				}

				Debug.LogError("StatBar uninitialized");
				return false;
			}
	}
}
