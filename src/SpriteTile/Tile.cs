/*
 * Keeps one tile layer and its cameras in static state and runs level loading for them. SetCamera
 * must run before LoadLevel. LoadLevel either uses the level's tile stack as is, or builds a new
 * stack from randomly chosen, randomly rotated blocks inside a ring of edge blocks. It then caches
 * and refreshes sprites on each camera, spawns role instances from the role map and syncs camera
 * positions through a TileManager object created on first caching. UnloadLevel tears this state
 * down, cameras included. The other methods edit tiles and collider bits or convert between
 * screen, world and map coordinates using the layer offset.
 */
using UnityEngine;
using System.Collections.Generic;
using DraleLin;
using QuareVia;
using Dungeon;

namespace SpriteTile
{
	public class Tile
	{
		public const int FIXED_SET = 0;
		public const int TRIGGERNUMBER = 256;
		/// <summary>
		/// Collider masks for SetCollider and SetColliderBlock, one bit a collider depth.
		/// </summary>
		public const int COLLIDER_WALL = GameScene.WALL_COLLIDER_MASK;
		public const int COLLIDER_STASH = GameScene.STASH_COLLIDER_MASK;
		public const int COLLIDER_DOOR = GameScene.DOOR_COLLIDER_MASK;

		/// <summary>
		/// Set by SetCamera and nulled by UnloadLevel. LoadLevel puts it back when it does the
		/// unload itself, but after a direct UnloadLevel call SetCamera is needed again before the
		/// next LoadLevel.
		/// </summary>
		static TileCamera[] tileCameras;
		/// <summary>
		/// Created on demand by CacheSprites and never cleared on unload, so one manager serves
		/// every later level.
		/// </summary>
		static TileManager tileManager;

		static float defaultScale = 1;
		/// <summary>
		/// The only layer; GetNumberOfLayers reports 1 while it is set and 0 otherwise.
		/// </summary>
		public static TileLayer tileLayer;
		static LevelData s_loadedLevel = null;
		/// <summary>
		/// Pool of interior tile indexes not yet placed. GetRandomTile draws from it without
		/// replacement, so a tile repeats only after every interior tile has been used.
		/// </summary>
		static List<int> s_loadedTileIndexes = new List<int>();
		/// <summary>
		/// Starts at -1 so the first GetRandomTile call always sees a changed count and builds the
		/// pool.
		/// </summary>
		static int s_loadedTileCount = -1;
		/// <summary>
		/// Created on first use with no fixed seed, so generated layouts differ from run to run.
		/// </summary>
		static System.Random s_tileRandomGen = null;

		static List <List<MapData>> groupSets;

		public static Material defaultMaterial;
		public static Material opaqueMaterial;

		static bool spritesInitialized = false;
		static bool cameraInitialized = false;

		static List<short> animatedTiles = new List<short>();
		static int tileAnimationCount = 0;

		// Cameras
		public static void SetCamera (Camera[] cameras, int border)
        {
			// Captured before tileCameras is replaced, so sprites are recached only when cameras
			// were already live and a level is loaded.
			bool reloadCameraSprites = cameraInitialized && tileCameras != null && tileLayer != null;

			// All checks run before any field changes, so a bad array leaves the previous cameras
			// in place.
			if (cameras == null || cameras.Length < 1) {
				Debug.LogError ("Tile.SetCamera: Cameras array must not be null");
				return;
			}
			for (int i=0; i<cameras.Length; ++i) {
				if (cameras [i] == null) {
					Debug.LogError ("Tile.SetCamera: Camera must not be null");
					return;
				}
			}

			tileCameras = new TileCamera[cameras.Length];
			string name = string.Empty;
			for (int i=0; i<tileCameras.Length; ++i) {
				// A single camera gets an empty name; with several, each is named by its index,
				// such as "Camera 1".
				if (tileCameras.Length > 1) { name = "Camera " + i; }
				tileCameras [i] = new TileCamera (name, cameras [i], border);
			}

			cameraInitialized = true;
			// An existing manager is only given the new cameras; the update callback registered
			// when it was created is kept.
			if (tileManager != null) { tileManager.SetCamera (tileCameras); }

			// Materials are made once. If the opaque material is missing the method returns before
			// spritesInitialized is set, so the next SetCamera retries the load, and the sprite
			// reload below is skipped this time.
			if (!spritesInitialized) {
				defaultMaterial = new Material (Shader.Find("Sprites/Default"));
            // Custom material must be initialized here, else sprite rendering complains about missing _MainTex
            opaqueMaterial = Resources.Load ("DefaultNonTransparent") as Material;
				if (opaqueMaterial == null) {
					Debug.LogError("DefaultNonTransparent material not found in Resources");
					return;
				}
				spritesInitialized = true;
			}

			if(reloadCameraSprites)
            {
            UpdateCamera();
			}
        }

		/// <summary>
		/// Callback handed to TileManager and run when the screen size or an orthographic size
		/// changes. It recaches every camera with both flags set, then refreshes the sprites.
		/// </summary>
		static void UpdateCamera()
        {
			CacheSprites(true, true);
			UpdateScreenSprites();
        }

		/// <summary>
		/// Needs tileLayer to be set. Returns true if any camera view recached.
		/// </summary>
		static bool CacheSprites(bool update, bool cameraChange)
        {
			if (tileManager == null)
            {
				GameObject tMan = new GameObject("TileManager");
				tileManager = tMan.AddComponent<TileManager>();
				tileManager.SetCamera(tileCameras, UpdateCamera);
            }
		
			bool recacheDone = false;
			recacheDone |= tileLayer.CacheSprites(update, cameraChange);
			return (recacheDone);
		}

		/// <summary>
		/// Needs tileManager, which only CacheSprites creates; LoadLevel calls CacheSprites first
		/// for this reason.
		/// </summary>
		public static void ForceCameraUpdate()
        {
			tileManager.ForceUpdate();
        }
                
        // Layers
		public static TileLayer GetLayer()
        {
			// No layer exists until a level is loaded, so null here means no level.
			if (tileLayer == null)
            {
				Debug.LogError("GetLayer: Layer is out of bounds...must be >= 0 and < the number of layers (1)");
				return(null);
			}
			return(tileLayer);
	    }

        // Level
		public static TileStack LoadLevel(LevelData level)
        {
            // Each check returns null before any state changes.
            if (level == null)
            {
                Debug.LogError("Level data null");
                return (null);
            }
            if (level.tileStack == null)
            {
                Debug.LogError("Level stack null");
                return (null);
            }
            if (level.tileStack.tileSet == null)
            {
                Debug.LogError("Level tile Set null");
                return (null);
            }
            if (!cameraInitialized)
            {
                Debug.LogError("Level camera missing: call SetCamera first");
                return (null);
            }
			TileStack levelStack = null;
            // Any previous level is unloaded first; the cameras that this clears are kept for the
            // new level.
            if (s_loadedLevel != null) { TileCamera[] cameras = tileCameras; UnloadLevel(); tileCameras = cameras; cameraInitialized = true; }
			// The order matters. InitializeLevel builds the layer, CacheSprites creates the
			// manager and caches sprites, roles spawn on the final stack, sprites are refreshed,
			// and ForceCameraUpdate passes any camera movement since SetCamera on to the layer.
			s_loadedLevel = level;
			levelStack = InitializeLevel();
			CacheSprites(false, false);
			InitializeRoles(levelStack);
            UpdateScreenSprites();
            ForceCameraUpdate();
            return (levelStack);
		}

		static void ResetLayerContainers()
		{
			if(tileLayer.offset != Vector3.zero)
			{
				tileLayer.container.position = Vector3.zero;
				tileLayer.offset = -tileLayer.offset;
			}
			CacheSprites(true, false);
		}

		/// <summary>
		/// When either block dimension is zero, the level's stack is used directly. Otherwise a new
		/// stack of (blockWidth+2) by (blockHeight+2) blocks is built, each block blockSize cells
		/// on a side.
		/// </summary>
		static TileStack InitializeLevel()
        {
			TileStack levelStack;

			// Create map data
			if (s_loadedLevel.blockWidth == 0 || s_loadedLevel.blockHeight == 0)
            {
				// No edges, so straight connection of tile map
				levelStack = s_loadedLevel.tileStack;
			}
			else
            {
				TileStack tileStack = s_loadedLevel.tileStack;
				int blockSize = tileStack.blockSize;
				// The +2 adds one edge block on each side. For example, blockWidth 3, blockHeight
				// 2 and blockSize 8 give 5 by 4 blocks, a 40 by 32 cell map.
				int cellWidth = s_loadedLevel.blockWidth + 2;
				int cellHeight = s_loadedLevel.blockHeight + 2;
				levelStack = ScriptableObject.CreateInstance<TileStack>();
				levelStack.InitializeStack(tileStack, cellWidth*blockSize, cellHeight*blockSize);
				int x, y;
				IntRect rect;
				TileMap.Rotation rotation;

				// Layout edges first
				for (x = 1; x < cellWidth-1; ++x)
                {
					// The top and bottom rows run only from x = 1 to cellWidth-2, and the side
					// columns only from y = 1 to cellHeight-2. The four corner blocks are never
					// written and keep what InitializeStack left there.
					GetRandomEdge(out rect, out rotation);
					SetLevelBlock(x, 0, rotation, rect, levelStack);
					GetRandomEdge(out rect, out rotation);
					SetLevelBlock(x, cellHeight-1, rotation, rect, levelStack);
				}
				for (y = 1; y < cellHeight-1; ++y)
                {
					// Each interior row gets a left edge block, then interior blocks, then a right
					// edge block.
					GetRandomEdge(out rect, out rotation);
					SetLevelBlock(0, y, rotation, rect, levelStack);
					for (x = 1; x < cellWidth-1; ++x)
                    {
						// Interior blocks draw without replacement. When there are more interior
						// slots than interior tiles, the pool refills and tiles start to repeat.
						GetRandomTile(out rect, out rotation);
						SetLevelBlock(x, y, rotation, rect, levelStack);
					}
					GetRandomEdge(out rect, out rotation);
					SetLevelBlock(cellWidth-1, y, rotation, rect, levelStack);
				}
			}

			tileLayer = new TileLayer(levelStack, tileCameras, defaultScale, 0);

			return(levelStack);
        }

		/// <summary>
		/// Tile set blocks are indexed with interior tiles first, at 0 to blockCount-edgeTiles-1,
		/// followed by the edgeTiles edge tiles.
		/// </summary>
		static void GetRandomTile(out IntRect tileRect, out TileMap.Rotation rotation)
        {
			TileStack tileStack = s_loadedLevel.tileStack;

			// Initialize tile list, to prevent duplicate tiles
			int loadedTileCount = tileStack.blockCount - s_loadedLevel.edgeTiles;
			// A different interior count, such as after loading a level with another tile set,
			// throws away the old pool.
			if(loadedTileCount != s_loadedTileCount) {
				s_loadedTileCount = loadedTileCount;
				s_loadedTileIndexes.Clear();
			}
			// The pool is refilled on first use and again once every index has been drawn.
			if(s_loadedTileIndexes.Count < 1) {
				for(int i=0; i<s_loadedTileCount; ++i) {
					s_loadedTileIndexes.Add(i);
				}
			}

			// Get random tile
			int listIndex = GetRandomRange(0, s_loadedTileIndexes.Count);
			// Next excludes its upper bound, so listIndex lies in 0 to Count-1. Removing the entry
			// keeps that tile out until the pool refills.
			int tileIndex = s_loadedTileIndexes[listIndex];
			s_loadedTileIndexes.RemoveAt(listIndex);
			GetTileRect(tileIndex, out tileRect);
			rotation = GetRandomRotation();
        }

		static void GetRandomEdge(out IntRect edgeRect, out TileMap.Rotation rotation)
        {
			TileStack tileStack = s_loadedLevel.tileStack;

			// Get random edge tile
			int tileIndex = GetRandomRange(tileStack.blockCount - s_loadedLevel.edgeTiles, tileStack.blockCount);
			GetTileRect(tileIndex, out edgeRect);
			rotation = GetRandomRotation();
        }

		/// <summary>
		/// Converts a row-major block index into a cell rectangle in the source stack. With
		/// blockWidth 4 and blockSize 8, index 6 gives tileY 1 and tileX 2, a rect at (16, 8) of
		/// size 8 by 8.
		/// </summary>
		static void GetTileRect(int tileIndex, out IntRect tileRect)
        {
			TileStack tileStack = s_loadedLevel.tileStack;
			int blockSize = tileStack.blockSize;
			int tileY = tileIndex/tileStack.blockWidth;
			int tileX = tileIndex - tileY*tileStack.blockWidth;
			tileRect = new IntRect(tileX*blockSize, tileY*blockSize, blockSize, blockSize);
        }

		static TileMap.Rotation GetRandomRotation()
        {
			// Each rotation has equal chance. Next(0, 4) yields only 0 to 3, so the default label
			// is never reached on its own.
			switch(GetRandomRange(0, 4))
            {
			default:
			case 0: return(TileMap.Rotation.ANGLE_0);
			case 1: return(TileMap.Rotation.ANGLE_90);
			case 2: return(TileMap.Rotation.ANGLE_180);
			case 3: return(TileMap.Rotation.ANGLE_270);
			}
        }

		/// <summary>
		/// Copies the block from each submap, then on the extra final pass (i == submapCount) from
		/// the roles map. Role placements therefore get the same rotation as the tiles. The block
		/// lands at cell (blockX*blockSize, blockY*blockSize).
		/// </summary>
		static void SetLevelBlock(int blockX, int blockY, TileMap.Rotation rotation, IntRect blockRect, TileStack levelStack)
        {
			TileStack tileStack = s_loadedLevel.tileStack;
			int blockSize = tileStack.blockSize;
			TileMap tileMap, levelMap;
			for(int i=0; i<=tileStack.submapCount; ++i)
            {
				if(i < tileStack.submapCount)
                {
					tileMap = tileStack.GetSubmap(i);
					levelMap = levelStack.GetSubmap(i);
				}
				else
                {
					tileMap = tileStack.roles;
					levelMap = levelStack.roles;
				}
				levelMap.CopyBlock(blockX*blockSize, blockY*blockSize, rotation, tileMap, blockRect);
			}
        }

		/// <summary>
		/// Does nothing unless both roleSet and roles are set. Cells within edgeCells of any side
		/// are skipped, so the border ring spawns no roles. Each other cell whose tile maps to a
		/// role base gets an instance at its position and rotation.
		/// </summary>
		static void InitializeRoles(TileStack stack)
        {
			if(stack.roleSet != null && stack.roles != null)
            {
				RoleSet roleSet = stack.roleSet;
				TileMap roleMap = stack.roles;
				int edgeCells = s_loadedLevel.edgeCells;
				for(int y=edgeCells; y<roleMap.cellHeight-edgeCells; ++y)
                {
					for(int x=edgeCells; x<roleMap.cellWidth-edgeCells; ++x)
                    {
						TileMap.Cell cell = roleMap.GetCell(x, y);
						RoleBase roleBase = roleSet.GetRoleBase(cell.tile);
						if(roleBase != null)
                        {
							roleBase.CreateInstance(new RoleLocation(x, y, cell.rotation));
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads s_loadedLevel, so it must run before UnloadLevel clears that field. It destroys
		/// the instances of each role base in the source stack's role set.
		/// </summary>
		static void UninitializeRoles()
        {
			TileStack tileStack = s_loadedLevel.tileStack;
			if(tileStack.roleSet != null)
            {
				for(uint i=0; i<tileStack.roleSet.roleCount; ++i)
                {
					RoleBase roleBase = tileStack.roleSet.GetRoleBase(i);
					if(roleBase != null)
                    {
						roleBase.DestroyInstances();
					}
				}
			}
		}

		static int GetRandomRange(int min, int max)
        {
			if(s_tileRandomGen == null) {
				s_tileRandomGen = new System.Random();
			}
			// min is inclusive and max exclusive.
			return(s_tileRandomGen.Next(min, max));
		}

		/// <summary>
		/// Does nothing when no level is loaded. The layer container is released, the cameras are
		/// dropped and cameraInitialized is cleared. The TileManager object and its cached draw
		/// sets survive.
		/// </summary>
		public static void UnloadLevel()
        {
            if (s_loadedLevel != null)
            {
                UninitializeRoles();
                Thing.DestroyThings();
                if (tileLayer.container != null) {
                    tileLayer.container.Release();
                    tileLayer.container = null;
                }
                tileLayer = null;
                Resources.UnloadUnusedAssets();
                tileCameras = null;
                cameraInitialized = false;
                groupSets = null;
                animatedTiles.Clear();
                tileAnimationCount = 0;
                s_loadedLevel = null;
            }
		}

		static void UpdateScreenSprites()
		{
			// Uses tileCameras.Length as the end bound; it matches the layer's camera array
			// because the layer was built from tileCameras.
			tileLayer.RefreshSprites(0, tileCameras.Length);
		}

		public static void EraseLevel()
		{
			if(s_loadedLevel == null) {
				Debug.LogError("No level exists");
				return;
			}

			// Writes the empty tile over the whole map at every depth, which also updates the
			// sprites.
			tileLayer.ClearMap();
		}

		public static void DeleteTile(Int2 p, int layer)
		{
			// The layer argument is passed on as the depth.
			SetTile(p, layer, TileMap.EMPTY_TILE, 0);
		}

		public static void SetTile(Int2 p, int depth, uint tile, float rotation)
		{
			// The layer ignores coordinates or depths outside the map.
			tileLayer.SetCell(p.x, p.y, depth, tile, rotation);
		}

		public static void DeleteTileBlock(Int2 p1, Int2 p2, int layer)
		{
			SetTileBlock(p1, p2, layer, TileMap.EMPTY_TILE, 0);
		}

		public static void SetTileBlock(Int2 p1, Int2 p2, int depth, uint tile, float rotation)
		{
			Int2 thisP1, thisP2;
			// Corners may be given in either order; they are sorted and trimmed to the map before
			// the layer fills the inclusive rectangle.
			OrderP1P2(out thisP1, out thisP2, p1, p2, tileLayer.mapSize);
			tileLayer.SetCellBlock(thisP1, thisP2, depth, tile, rotation);
		}

		static void OrderP1P2(out Int2 thisP1, out Int2 thisP2, Int2 p1, Int2 p2, Int2 mapSize)
		{
			// Get ordered range, within map dimensions
			thisP1 = new Int2(Mathf.Max(0, p1.x<p2.x? p1.x : p2.x), Mathf.Max(0, p1.y<p2.y? p1.y : p2.y));
			thisP2 = new Int2(Mathf.Min(mapSize.x-1, p1.x<p2.x? p2.x : p1.x), Mathf.Min(mapSize.y-1, p1.y<p2.y? p2.y : p1.y));
		}

		public static bool GetMapCells(int x, int y, ref TileMap.Cell[] cells)
		{
			// Returns false when the cell is off the map or cells.Length differs from the layer
			// depth.
			return(tileLayer.GetCells(x, y, ref cells));
		}

		public static ushort GetColliders(Int2 p)
		{
			// A cell off the map returns 0xffff, which reads as a collider on every depth.
			return(tileLayer.GetColliders(p.x, p.y));
		}

		public static ColliderCell GetColliderCell(Int2 p)
		{
			// The returned cursor shares the layer's collider array, so writes through it change
			// the map.
			return(tileLayer.GetColliderCell(p.x, p.y));
		}

		/// <summary>
		/// mask holds one bit a collider depth, such as COLLIDER_DOOR | COLLIDER_STASH; each set
		/// bit is written.
		/// </summary>
		public static void SetCollider(Int2 p, int mask, bool collider)
		{
			// Bits above 15 are ignored; for example, mask 0b101 writes depths 0 and 2. Collider
			// depths are limited by the 16-bit collider word, not by the number of submaps.
			for(int depth=0; depth<16; ++depth) {
				if((mask & (1 << depth)) != 0) { tileLayer.SetCollider(p.x, p.y, depth, collider); }
			}
		}

		public static void SetColliderBlock(Int2 p1, Int2 p2, int mask, bool collider)
		{
			Int2 thisP1, thisP2;
			OrderP1P2(out thisP1, out thisP2, p1, p2, tileLayer.mapSize);
			for(int depth=0; depth<16; ++depth) {
				if((mask & (1 << depth)) != 0) { tileLayer.SetColliderBlock(thisP1, thisP2, depth, collider); }
			}
		}

		//************************ COORD CONVERSION *****************************************/
		public static Int2 GetMapSize()
		{
			return tileLayer.mapSize;
		}

		public static int GetNumberOfLayers()
        {
			return(tileLayer != null? 1 : 0);
		}

		public static void SetLayerActive(bool active)
        {
			tileLayer.container.active = active;
		}

		/// <summary>
		/// Subtracts the layer offset and rounds to the nearest cell, so each cell spans half a
		/// unit either side of its integer position. With offset (2,0), world (5.4, 1.6) becomes
		/// cell (3, 2); an exact .5 rounds to the even integer.
		/// </summary>
		public static Int2 GetMapPosition(Vector2 p)
		{
			return(new Int2(
				(int)Mathf.Round(p.x-tileLayer.offset.x),
				(int)Mathf.Round(p.y-tileLayer.offset.y)
				));
		}

		public static Vector3 GetWorldPosition(Int2 p)
		{
			// The inverse of GetMapPosition without rounding, so it returns the cell's centre.
			return (new Vector3(
				p.x + tileLayer.offset.x,
				p.y + tileLayer.offset.y,
				0));
		}

		public static bool ScreenToMapPosition(Vector2 p, out Int2 mapPos, int camNumber)
		{
			if(camNumber < 0 || camNumber >= tileCameras.Length) {
				Debug.LogError("Tile.ScreenToMapPosition: camNumber " + camNumber + " out of range");
				mapPos= Int2.ZERO;
				return(false);
			}
			TileCamera tCam = tileCameras[camNumber];
			if (tCam == null) { Debug.LogError("Camera not set up"); mapPos = Int2.ZERO; return (false); }
			// The camera's own z is used as the depth for ScreenToWorldPoint. mapPos is filled
			// even when it falls off the map; the return value tells whether it lies inside.
			mapPos = GetMapPosition(tCam.cam.ScreenToWorldPoint(new Vector3(p.x, p.y, tCam.camTransform.position.z)));

			return(mapPos.x < 0 || mapPos.y < 0 || mapPos.x >= tileLayer.mapSize.x || mapPos.y >= tileLayer.mapSize.y? false : true);
		}
	}

	/// <summary>
	/// Cursor over a shared row-major collider array indexed by x + y*width. A position off the map
	/// sets the index to -1: reads then give 0xffff and writes are dropped.
	/// </summary>
	public class ColliderCell
	{
		Int2 m_pos;
		int m_index;
		Int2 m_mapSize;
		ushort[] m_mapColliders;

		public ColliderCell(Int2 pos, Int2 size, ushort[] colliders)
		{
			m_mapSize = size;
			m_mapColliders = colliders;
			SetPos(pos);
		}
		
		public Int2 pos { get { return(m_pos); } }

		public void SetPos(Int2 pos)
		{
			m_pos = pos;
			if(pos.x >= 0 && pos.x < m_mapSize.x && pos.y >= 0 && pos.y < m_mapSize.y) {
				m_index = pos.x + pos.y*m_mapSize.x;
			}
			else {
				m_index = -1;
			}
		}

		public ushort GetCollider(Int2 pos)
		{
			SetPos(pos);
			return(GetCollider());
		}

		public ushort GetCollider()
		{
			return(m_index >= 0? m_mapColliders[m_index] : (ushort)0xffff);
		}

		public void SetCollider(Int2 pos, ushort mask)
		{
			SetPos(pos);
			SetCollider(mask);
		}

		public void SetCollider(ushort mask)
		{
			// ORs the mask in, so bits already set stay set.
			if(m_index >= 0) { m_mapColliders[m_index] |= mask; }
		}

		public void ResetCollider(Int2 pos, ushort mask)
		{
			SetPos(pos);
			ResetCollider(mask);
		}

		public void ResetCollider(ushort mask)
		{
			// mask ^ 0xffff is the 16-bit complement, so only the mask's bits are cleared; mask
			// 0x0005 ANDs with 0xfffa.
			if(m_index >= 0) { m_mapColliders[m_index] &= (ushort)(mask ^ 0xffff); }
		}
	}

	/// <summary>
	/// Per-tile draw data. TileManager.InstantiateDrawSet fills it from the tile set's sprite and
	/// its non-transparent and collider flags.
	/// </summary>
	public class LayerTile
	{
		public Sprite sprite;
		public bool opaque, collider;
	}
}
