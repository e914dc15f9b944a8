/*
 * Editor asset for a door role that stores a door sprite, left and right flags and a sound. It
 * passes itself to Door on instance creation so each door can read these settings. Teardown also
 * goes to Door, and its tile draw uses the role sprite with both numeric values at 1.
 */
using UnityEngine;
using QuareVia;
using DraleLin;

namespace Dungeon{
	public class RoleDoor : RoleBase {
		// MEMBERS
		
			[SerializeField] private Sprite m_sprite;
		
			[SerializeField] private Sprite m_doorSprite;
			[SerializeField] private bool m_left;
			[SerializeField] private bool m_right;
			[SerializeField] private AudioClip m_audioClip;

		// ACCESSORS
		
			public Sprite doorSprite{get{ return m_doorSprite;}}
			public bool left{get{ return m_left;}}
			public bool right{get{ return m_right;}}
			public AudioClip audioClip{get{ return m_audioClip;}}
		
		
		// IDENTITY
		
			public override Sprite sprite {
				get { return m_sprite;}
			}

			public override string baseName {get{ return name;}}
		

		// INSTANCES
		
			public override void CreateInstance(RoleLocation location){
				Door.CreateInstance(location, this);
			}

			public override void DestroyInstances(){
				Door.DestroyInstances();
			}
		
			public override TileData.Draw GetDraw ()
			{
				return new TileData.Draw(sprite, 1.0f, 1.0f);
			}
	}

}
