/*
 * Configures flickering lights and animates them. A Location puts one light sprite at its map cell
 * under a shared Lights container, made on first use, and adds itself to a static list. Update
 * walks that list on each call. Lights inside the active rectangle count down a random delay; when
 * it runs out, they jitter by up to offsetMax and blend their color between colorA and colorB at a
 * fixed alpha. DestroyInstances empties the list and drops the container reference.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using QuareVia;
using DraleLin;

namespace Dungeon{
	public class RoleLight : RoleBase {
		// MEMBERS
		
			private const string LIGHT_LAYER = "Torch";
			private const int LIGHT_ORDER = 0;
		
			[SerializeField] private Sprite m_sprite;
		
			[SerializeField] private float m_scale;
			[SerializeField] private Color m_colorA;
			[SerializeField] private Color m_colorB;
			[SerializeField] private float m_alpha;
			[SerializeField] private int m_delayMin;
			[SerializeField] private int m_delayMax;
			[SerializeField] private float m_offsetMax;
			
			private static ContainerCache s_lightContainer;

		// ACCESSORS
			
			public float scale{get{ return m_scale;}}
			public Color colorA{get{ return m_colorA;}}
			public Color colorB{get{ return m_colorB;}}
			public float alpha{get{ return m_alpha;}}
			public int delayMin{get{ return m_delayMin;}}
			public int delayMax{get{ return m_delayMax;}}
			public float offsetMax{get{ return m_offsetMax;}}
		
			public override Sprite sprite {
				get { return m_sprite;}
			}

			public override string baseName {get{ return name;}}
			

			/// <summary>
			/// One placed light with its sprite, home position and the countdown to its next
			/// flicker.
			/// </summary>
			private class Location{
				private RoleLight m_role;
				private Int2 m_mapPos;
				private Vector3 m_spritePos;
				private float m_rotation;
				private SpriteCache m_spriteCache;
				
				private TransformCache m_transformCache;
				private int m_animDelay;
				
				public Location(RoleLocation location, RoleLight role){
					// The container is shared by all lights and made lazily, so after
					// DestroyInstances the next Location builds a new one.
					if(s_lightContainer == null){
						s_lightContainer = ContainerCache.ContainerPool.TakeFrom("Lights", null);
						s_lightContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
					}

					m_mapPos = location.position;
					m_role = role;
					
					m_rotation = location.rotation;
					m_spritePos = new Vector3(m_mapPos.x, m_mapPos.y, 0.0f);
					
					// Names the sprite by role and cell, e.g. a role named Torch at (4,7) gives
					// "Torch 4/7".
					m_spriteCache = SpriteCache.SpritePool.TakeFrom(m_role.baseName + " " + m_mapPos.x + "/" + m_mapPos.y, s_lightContainer);
					m_spriteCache.Set(
					                  m_role.sprite,
					                  SpriteTile.Tile.defaultMaterial,
					                  m_role.colorA,
					                  LIGHT_LAYER,
					                  LIGHT_ORDER
					                  );
					
					m_spriteCache.Set(m_spritePos, new Vector3(0.0f, 0.0f, m_rotation), new Vector3(m_role.scale, m_role.scale, 1.0f), BoolActive.ACTIVE);
					// Fills a transform record once; Animate edits its position and writes it back
					// through Set.
					m_spriteCache.Get(ref m_transformCache);

					s_locations.Add(this);
				}
				
				public void Animate(Int2 activeMin, Int2 activeMax){
					// Lights outside the inclusive active rectangle are skipped entirely, so their
					// delay and look stay unchanged.
					if(m_mapPos.x < activeMin.x || m_mapPos.x > activeMax.x || m_mapPos.y < activeMin.y || m_mapPos.y > activeMax.y){
						return;
					}
					
					// m_animDelay starts at 0, so the first visible call drops it to -1 and
					// flickers at once.
					if((--m_animDelay) > 0){
						return;
					}
					
					// Integer Random.Range excludes its max, hence the +1: delayMin 3 and delayMax
					// 5 give 3, 4 or 5 calls between flickers.
					m_animDelay = UnityEngine.Random.Range(m_role.delayMin, m_role.delayMax + 1);
					
					float factor = m_role.offsetMax;
					// Offsets are taken from the fixed home position each time, so the light never
					// drifts more than offsetMax from its cell on either axis.
					float offX = UnityEngine.Random.Range(-factor, factor);
					float offY = UnityEngine.Random.Range(-factor, factor);
					
					m_transformCache.position = new Vector3(m_spritePos.x + offX, m_spritePos.y + offY, 0.0f);
					m_spriteCache.Set(m_transformCache);
					
					float colorWeight = UnityEngine.Random.value;
					Color a = m_role.colorA;
					Color b = m_role.colorB;
					
					Color result;
					// Linear blend per channel; with weight 0.25, red 1.0 in colorA and 0.6 in
					// colorB gives 0.9.
					result.r = (b.r - a.r) * colorWeight + a.r;
					result.g = (b.g - a.g) * colorWeight + a.g;
					result.b = (b.b - a.b) * colorWeight + a.b;
					result.a = m_role.alpha;
					
					m_spriteCache.color = result;
				}
			}

		
			private static List<Location> s_locations = new List<Location>();
			
			public override void CreateInstance(RoleLocation location){
			}
			
			public override void DestroyInstances(){
				s_locations.Clear();
				s_lightContainer = null;
			}
			
			public override TileData.Draw GetDraw ()
			{
				return new TileData.Draw(sprite, scale, alpha);
			}
			
			/// <summary>
			/// Call once per frame or step with the visible cell bounds; each light decides for
			/// itself whether to animate.
			/// </summary>
			public static void Update(Int2 activeMin, Int2 activeMax){
				foreach(Location l in s_locations){
					l.Animate(activeMin, activeMax);
				}
			}
	}

}
