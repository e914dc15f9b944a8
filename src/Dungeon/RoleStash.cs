/*
 * Editor asset for a stash role that stores a display string, open and closed tile numbers, a
 * sound and a sprite. It passes itself to Stash on instance creation so each stash can read these
 * settings. Teardown also goes to Stash, and the tile draw uses the sprite with both values at 1.
 */
using UnityEngine;
using QuareVia;
using DraleLin;

namespace Dungeon{
	public class RoleStash : RoleBase {
		// MEMBERS
		
			[SerializeField] private string m_display;

			[SerializeField] private Sprite m_sprite;
		
			[SerializeField] private uint m_tileOpen;
			[SerializeField] private uint m_tileClosed;
			[SerializeField] private AudioClip m_audioClip;
		
		// ACCESSORS
			
			public string display{get{ return m_display;}}
			public uint tileOpen{get{ return m_tileOpen;}}
			public uint tileClosed{get{ return m_tileClosed;}}
			public AudioClip audioClip{get{ return m_audioClip;}}
		
			public override Sprite sprite {
				get { return m_sprite;}
			}

			public override string baseName {get{ return name;}}
			
			
			public override void CreateInstance(RoleLocation location){
				Stash.CreateInstance(location, this);
			}
			
			public override void DestroyInstances(){
				Stash.DestroyInstances();
			}
			
			public override TileData.Draw GetDraw ()
			{
				return new TileData.Draw(sprite, 1.0f, 1.0f);
			}
	}
}
