/*
 * Editor asset for a monster role that passes only the location to Monster on instance creation,
 * not itself. Teardown also goes to Monster, and the tile draw uses its sprite with both values at
 * 1.
 */
using UnityEngine;
using QuareVia;
using DraleLin;

namespace Dungeon{
	public class RoleMonster : RoleBase {
		// MEMBERS
		
			[SerializeField] private Sprite m_sprite;

		// IDENTITY
		
			public override Sprite sprite {
				get { return m_sprite;}
			}

			public override string baseName {get{ return name;}}
		

		// INSTANCES
		
			public override void CreateInstance(RoleLocation location){
				Monster.CreateInstance(location);
			}

			public override void DestroyInstances(){
				Monster.DestroyInstances();
			}
		
			public override TileData.Draw GetDraw ()
			{
				return new TileData.Draw(sprite, 1.0f, 1.0f);
			}
	}
}
