/*
 * Builds a tiny level in memory and checks the SpriteTile layer. Loading frames the level with
 * edge blocks and places role instances, repeated camera setup keeps one camera, a scrolled view
 * keeps its sprite grid aligned, and a manager without callbacks tracks the camera's zoom.
 * SmallLevel fills private fields of a TileStack, TileSet, RoleSet and LevelData through
 * Scenes.Set, so the tests depend on those field names.
 */
using System.Collections.Generic;
using System.Reflection;
using DraleLin;
using Dungeon;
using QuareVia;
using SpriteTile;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TileTests : GameTest
	{
		const int BLOCK = 8;

		/// <summary>
		/// A template of two 8-cell blocks: block 0 (interior) of tile 0 with a start role in it, block
		/// 1 (the one edge block) of tile 1 with a start role too.
		/// </summary>
		static LevelData SmallLevel()
		{
			TileMap floor = new TileMap("Floor", 2 * BLOCK, BLOCK);
			TileMap roles = new TileMap("Roles", 2 * BLOCK, BLOCK);
			uint[] floorCells = new uint[2 * BLOCK * BLOCK];
			uint[] roleCells = new uint[2 * BLOCK * BLOCK];
			for (int i = 0; i < floorCells.Length; ++i)
			{
				// (i % 16) / 8 gives 0 for columns 0–7 and 1 for columns 8–15, putting tile 0 in
				// block 0 and tile 1 in block 1.
				floorCells[i] = (uint)((i % (2 * BLOCK)) / BLOCK);
				roleCells[i] = TileMap.EMPTY_TILE;
			}
			// The index is x + y × 16, so the start roles sit at (3, 4) in block 0 and (11, 4) in
			// block 1.
			roleCells[3 + 4 * 2 * BLOCK] = 0;
			roleCells[BLOCK + 3 + 4 * 2 * BLOCK] = 0;
			Scenes.Set(floor, "m_cells", floorCells);
			Scenes.Set(roles, "m_cells", roleCells);

			TileSet tileSet = ScriptableObject.CreateInstance<TileSet>();
			TileSet.Tile tile = new TileSet.Tile();
			// The tile is set through a boxed copy and unboxed afterwards. If Tile is a struct,
			// setting its field by reflection on the variable itself would change only a temporary
			// box.
			object boxed = tile;
			Scenes.Set(boxed, "m_sprite", new Sprite());
			Scenes.Set(tileSet, "m_tiles", new[] { (TileSet.Tile)boxed, (TileSet.Tile)boxed });
			RoleSet roleSet = ScriptableObject.CreateInstance<RoleSet>();
			Scenes.Set(roleSet, "m_roles", new RoleBase[] { ScriptableObject.CreateInstance<RoleStart>() });
			TileStack stack = ScriptableObject.CreateInstance<TileStack>();
			Scenes.Set(stack, "m_tileSet", tileSet);
			Scenes.Set(stack, "m_submaps", new[] { floor });
			Scenes.Set(stack, "m_roles", roles);
			Scenes.Set(stack, "m_roleSet", roleSet);
			Scenes.Set(stack, "m_blockSize", BLOCK);

			LevelData level = new LevelData();
			Scenes.Set(level, "m_tileStack", stack);
			Scenes.Set(level, "m_edgeTiles", 1);
			Scenes.Set(level, "m_edgeCells", BLOCK);
			// 3 by 2 interior blocks plus one edge block on each side make (3 + 2) × 8 = 40 by (2
			// + 2) × 8 = 32 cells.
			Scenes.Set(level, "m_blockWidth", 3);
			Scenes.Set(level, "m_blockHeight", 2);
			return level;
		}

		[Fact]
		public void LoadLevelBuildsAFramedLevelAndInstantiatesItsRoles()
		{
			StartGame();
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			Tile.SetCamera(new[] { camera }, 2);

			TileStack level = Tile.LoadLevel(SmallLevel());

			Assert.Equal((40, 32), (level.cellWidth, level.cellHeight));
			TileMap floor = level.GetSubmap(0);
			for (int y = 0; y < 32; ++y)
			{
				for (int x = 0; x < 40; ++x)
				{
					// The frame takes edge blocks; its four corner blocks stay empty.
					bool frameX = x < BLOCK || x >= 32, frameY = y < BLOCK || y >= 24;
					Assert.Equal(frameX && frameY ? TileMap.EMPTY_TILE : frameX || frameY ? 1u : 0u, floor.GetCell(x, y).tile);
				}
			}
			// One start in each of the six interior blocks; the edge block's start lies in the frame.
			var starts = (List<RoleLocation>)typeof(RoleStart).GetField("s_locations", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Assert.Equal(6, starts.Count);
			Assert.All(starts, start => Assert.InRange(start.position.x, BLOCK, 31));
			Assert.All(starts, start => Assert.InRange(start.position.y, BLOCK, 23));
		}

		[Fact]
		public void CamerasSetTwiceBeforeALevelAndKeptWhenALevelIsLoadedOverAnother()
		{
			StartGame();
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			Tile.SetCamera(new[] { camera }, 2);
			Tile.SetCamera(new[] { camera }, 2);
			Tile.LoadLevel(SmallLevel());

			Assert.NotNull(Tile.LoadLevel(SmallLevel()));
			// Two SetCamera calls and two loads still leave a single layer camera.
			Assert.Single(Tile.GetLayer().cameras);
		}

		[Fact]
		public void AViewScrolledByATileKeepsEachTileInItsCellAndTakesOverlaysUpToItsLastRowAndColumn()
		{
			StartGame();
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 3;
			// The camera is centred on the 40 by 32 level at (20, 16), with half-height 3.
			camera.transform.position = new Vector3(20, 16, -10);
			Tile.SetCamera(new[] { camera }, 2);
			Tile.LoadLevel(SmallLevel());
			LayerCamera view = Tile.GetLayer().cameras[0];
			var cells = Scenes.Get<List<List<LayerSprites>>>(view, "m_sprites");
			Int2 size = Scenes.Get<Int2>(view, "m_viewSize");

			camera.transform.position += new Vector3(1, 1, 0);
			Tile.ForceCameraUpdate();
			for (int y = view.pLowerLeft.y; y <= view.pUpperRight.y; ++y)
			{
				for (int x = view.pLowerLeft.x; x <= view.pUpperRight.x; ++x)
				{
					// Sprites are held in a ring indexed by cell modulo view size, so after a
					// one-cell scroll each visible cell's sprite must sit at that cell.
					Assert.Equal(new Vector3(x, y, 0), cells[y % size.y][x % size.x].position);
				}
			}
			Int2 last = view.pUpperRight;
			// The upper-right cell is the view's last row and column, and its overlay must turn on
			// as well.
			Tile.GetLayer().SetOverlay(last.x, last.y, 0u, 0f, Color.white);
			Assert.True(Scenes.Get<SpriteCache>(cells[last.y % size.y][last.x % size.x], "m_overlay").active);
		}

		[Fact]
		public void AManagerSetWithoutCallbacksFollowsAZoomWithAnimationOn()
		{
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			camera.orthographic = true;
			TileManager manager = new GameObject("TileManager").AddComponent<TileManager>();
			// There is no StartGame here: the manager is made bare with one camera and no
			// callbacks set.
			manager.SetCamera(new[] { new TileCamera("", camera, 2) });
			manager.SetAnimation(true);

			camera.orthographicSize = 4;
			// LateUpdate is private and no engine loop runs it here, so it is invoked by
			// reflection.
			typeof(TileManager).GetMethod("LateUpdate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, null);
			// The manager records the new zoom of 4 as the camera's previous size.
			Assert.Equal(4f, Scenes.Get<float[]>(manager, "previousOrthoSize")[0]);
		}
	}
}
