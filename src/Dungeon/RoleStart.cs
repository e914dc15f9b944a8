/*
 * Records each start location handed to CreateInstance in a static list, which DestroyInstances
 * clears. The spawn point is later drawn at random from that list.
 */
using UnityEngine;
using System.Collections.Generic;
using QuareVia;
using DraleLin;

namespace Dungeon{
	public class RoleStart : RoleBase {
		// MEMBERS
		
			[SerializeField] private Sprite m_sprite;

		// INSTANCES
		
			private static List<RoleLocation> s_locations = new List<RoleLocation>();
		
		// IDENTITY
		
			public override Sprite sprite {
				get { return m_sprite;}
			}

			public override string baseName {
				get {return "Start";}
			}
		// INSTANCES
		
			public override void CreateInstance(RoleLocation location){
				s_locations.Add(location);
			}

			public override void DestroyInstances(){
				s_locations.Clear();
			}
		
			public override TileData.Draw GetDraw ()
			{
				return new TileData.Draw(sprite, 1.0f, 1.0f);
			}
			
		// OUTPUT
			
			public static RoleLocation GetStartCell(){
				// Picks uniformly among recorded starts, since integer Random.Range excludes
				// Count. With none recorded, it falls back to cell (0,0) with rotation 0.
				if(s_locations.Count > 0){
					int index = UnityEngine.Random.Range(0, s_locations.Count);
					return s_locations[index];
				}
				
				return new RoleLocation(new Int2(0,0), 0.0f);
			}
	}
}
