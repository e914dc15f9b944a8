/*
 * Holds the runtime copy of one map: tile bits for each cell and depth in one flat array, plus a
 * 16-bit collider word per cell. Both are built from a tile stack and kept in step on every edit.
 * Each edit writes the data, sets the depth's collider bit from the tile's collider flag and
 * passes the sprite change to each per-camera view. Scrolling, overlays, animation, caching,
 * refresh and scale are likewise handed out to those views. AnimationInfo holds per-tile frame
 * timing.
 */
using UnityEngine;
using QuareVia;
using DraleLin;

namespace SpriteTile
{
	public class TileLayer
	{
		public Vector2 scrollPos;
		public ContainerCache container;
		public LayerCamera[] cameras;
		/// <summary>
		/// The cached draw set from TileManager, shared by every layer built from the same tile
		/// set.
		/// </summary>
		LayerTile[] m_tiles;
		AnimationInfo[] m_anims;

		int m_mapWidth, m_mapHeight, m_mapDepth;
		string[] m_mapLayers;
		/// <summary>
		/// Flat index is (x + y*width)*depth + d. With width 10 and depth 3, cell (2,1) at depth 1
		/// is (2+10)*3+1 = 37.
		/// </summary>
		TileMap.Bits[] m_mapCells;
		/// <summary>
		/// Bit n of a cell's word is set when depth n holds a collider tile or was set by
		/// SetCollider.
		/// </summary>
		ushort[] m_mapColliders;
		public Vector3 offset, scale;
		public TileLayer (TileStack stack, TileCamera[] tileCameras, float scale, int baseDepth)
        {
			m_tiles = TileManager.InstantiateDrawSet(stack.tileSet);
			m_anims = null;

			m_mapWidth = stack.cellWidth;
			m_mapHeight = stack.cellHeight;
			m_mapDepth = stack.submapCount;

			m_mapLayers = new string[m_mapDepth];
			for(int i=0; i<m_mapDepth; ++i) {
				m_mapLayers[i] = stack.GetSubmap(i).name;
			}

			m_mapCells = new TileMap.Bits[m_mapWidth*m_mapHeight*m_mapDepth];
			m_mapColliders = new ushort[m_mapWidth*m_mapHeight];
			TileMap.Bits[] cellCache = new TileMap.Bits[m_mapDepth];
			int colIndex = 0, layIndex = 0;
			for(int y=0; y<m_mapHeight; ++y) {
				for(int x=0; x<m_mapWidth; ++x) {
					// colIndex advances in row-major order, matching x + y*width, and is also the
					// index passed to GetSubmapBits.
					stack.GetSubmapBits(colIndex, ref cellCache);
					ushort mask = 1, collider = 0;
					for(int l=0; l<m_mapDepth; ++l) {
						m_mapCells[layIndex] = cellCache[l];
						++layIndex;
						if(GetTileCollider(cellCache[l].tile)) {
							collider |= mask;
						}
						// The ushort mask shifts to zero after bit 15, so depths past 16 never set
						// a collider bit.
						mask <<= 1;
					}
					m_mapColliders[colIndex] = collider;
					++colIndex;
				}
			}

			container = ContainerCache.ContainerPool.TakeFrom("TileLayer" + baseDepth);
			container.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
			this.cameras = new LayerCamera[tileCameras.Length];
			for (int i=0; i<this.cameras.Length; ++i)
            {
				this.cameras[i] = new LayerCamera (tileCameras[i], this);
			}
            
			// Only x and y scale; z stays 1.
			this.scale = new Vector3(scale, scale, 1);
		}

		public Int2 mapSize { get { return(new Int2(m_mapWidth, m_mapHeight)); } }
		public int mapDepth { get { return(m_mapDepth); } }
		public string[] mapLayers { get { return(m_mapLayers); } }

        
        public void Destroy()
        { 
                // The null guard makes repeat calls do nothing.
                if (container != null)
                {
                    container.Release();
                    container = null;
                }
        }

		public LayerTile GetTile(uint tile)
		{
			// Returns null for indexes past the set, and also for entries whose sprite was missing
			// when the draw set was built.
			return(tile < m_tiles.Length ? m_tiles[tile] : null);
		}
		public AnimationInfo GetAnim(uint tile)
		{
			return(m_anims != null && tile < m_anims.Length ? m_anims[tile] : null);
		}

		public bool GetCells(int x, int y, ref TileMap.Cell[] cache)
		{
			// The cache must be exactly mapDepth long, or false is returned and nothing is copied.
			if(x >= 0 && x < m_mapWidth && y >= 0 && y < m_mapHeight && cache.Length == m_mapDepth) {
				int start = (x + y*m_mapWidth)*m_mapDepth;
				for(int i=0; i<m_mapDepth; ++i) {
					cache[i] = m_mapCells[start + i].cell;
				}
				return(true);
			}
			return(false);
		}
		public ushort GetColliders(int x, int y)
		{
			// Off-map cells read as 0xffff, a collider on every depth.
			return(x >= 0 && x < m_mapWidth && y >= 0 && y < m_mapHeight ? m_mapColliders[x + y*m_mapWidth] : (ushort)0xffff);
		}
		public ColliderCell GetColliderCell(int x, int y)
		{
			// A new cursor is made on each call, but it shares m_mapColliders.
			return(new ColliderCell(new Int2(x, y), new Int2(m_mapWidth, m_mapHeight), m_mapColliders));
		}

		public void SetCell(int x, int y, int depth, uint tile, float rotation)
		{
			// Writes outside the map or depth range are silently ignored.
			if(x >= 0 && x < m_mapWidth && y >= 0 && y < m_mapHeight && depth >= 0 && depth < m_mapDepth) {
				int index = (x + y*m_mapWidth);
				ushort mask = (ushort)(1 << depth);
				if(GetTileCollider(tile)) {
					m_mapColliders[index] |= mask;
				}
				else {
					m_mapColliders[index] &= (ushort)(~mask);
				}
				int subIndex = depth + index*m_mapDepth;
				m_mapCells[subIndex] = new TileMap.Bits(tile, rotation);
				SetSprite(x, y, depth, tile, rotation);
			}
		}

		public void SetCellBlock(Int2 p1, Int2 p2, int depth, uint tile, float rotation)
		{
			// Corners are clamped but not reordered, so p1 must not exceed p2 on either axis or
			// the loops write nothing. Bounds are inclusive: p1 (0,0) and p2 (1,1) write four
			// cells.
			Clamp(ref p1, ref p2);
			bool collider = GetTileCollider(tile);
			ushort mask = (ushort)(1 << depth);
			for(int y=p1.y; y<=p2.y; ++y) {
				for(int x=p1.x; x<=p2.x; ++x) {
					int index = (x + y*m_mapWidth);
					if(collider) {
						m_mapColliders[index] |= mask;
					}
					else {
						m_mapColliders[index] &= (ushort)(~mask);
					}
					int subIndex = depth + index*m_mapDepth;
					m_mapCells[subIndex] = new TileMap.Bits(tile, rotation);
					SetSprite(x, y, depth, tile, rotation);
				}
			}
		}

		public void SetCollider(int x, int y, int depth, bool collider)
		{
			// Accepts depths up to 15 whatever mapDepth is, so extra bits can mark collisions with
			// no tile behind them.
			if(x >= 0 && x < m_mapWidth && y >= 0 && y < m_mapHeight && depth >= 0 && depth < 16) {
				int index = (x + y*m_mapWidth);
				ushort mask = (ushort)(1 << depth);
				if(collider) {
					m_mapColliders[index] |= mask;
				}
				else {
					m_mapColliders[index] &= (ushort)(~mask);
				}
			}
		}

		public void SetColliderBlock(Int2 p1, Int2 p2, int depth, bool collider)
		{
			if(depth >= 0 && depth < 16) {
				Clamp(ref p1, ref p2);
				ushort mask = (ushort)(1 << depth);
				for(int y=p1.y; y<=p2.y; ++y) {
					for(int x=p1.x; x<=p2.x; ++x) {
						int index = (x + y*m_mapWidth);
						if(collider) {
							m_mapColliders[index] |= mask;
						}
						else {
							m_mapColliders[index] &= (ushort)(~mask);
						}
					}
				}
			}
		}
        public void SetOverlay(int x, int y, uint tile, float rotation, Color color)
        {
			foreach(LayerCamera lCam in cameras) {
				lCam.SetOverlay(x, y, tile, rotation, color);
			}
        }

        public void MoveCamera(int camNumber, Vector3 translation)
        {
			// Camera numbers out of range are ignored.
			if(camNumber >= 0 && camNumber < cameras.Length) {
				cameras[camNumber].MoveCamera(translation);
			}
        }

        public void AnimateTiles()
        {
			foreach(LayerCamera lCam in cameras) {
				lCam.AnimateTiles();
			}
		}

		public bool CacheSprites(bool update, bool cameraChange)
		{
			bool recacheDone = false;
			foreach (LayerCamera lCam in cameras)
			{
				// |= does not short-circuit, so every camera view is asked even after one has
				// recached.
				recacheDone |= lCam.CacheSprites(update, cameraChange);
			}
			return(recacheDone);
		}

		public void RefreshSprites(int camStart, int camEnd)
		{
			// camEnd is exclusive.
			for (int i = camStart; i < camEnd; ++i)
			{
				cameras[i].RefreshSprites();
			}
		}

        // Scale
        public void SetScale(float newScale)
        {
            // The same vector, with z still 1, is given to each camera view.
            scale.x = scale.y = newScale;
			foreach (LayerCamera lCam in cameras)
			{
				lCam.SetScale(scale);
			}
        }

		public void ClearMap()
		{
			// Covers the whole map, from (0,0) to (width-1, height-1), at every depth.
			Int2 pos2 = mapSize - Int2.ONE;
			for(int i=0; i<m_mapDepth; ++i) {
				SetCellBlock(Int2.ZERO, pos2, i, TileMap.EMPTY_TILE, 0);
			}
		}

		public void Clamp(ref Int2 p1, ref Int2 p2)
		{
			p1.x = Mathf.Clamp(p1.x, 0, m_mapWidth-1);
			p1.y = Mathf.Clamp(p1.y, 0, m_mapHeight-1);
			p2.x = Mathf.Clamp(p2.x, 0, m_mapWidth-1);
			p2.y = Mathf.Clamp(p2.y, 0, m_mapHeight-1);
		}

		bool GetTileCollider(uint tile)
		{
			// Tile indexes past the set never collide.
			return(tile < m_tiles.Length? m_tiles[tile].collider : false);
		}

		void SetSprite(int x, int y, int depth, uint tile, float rotation)
		{
			foreach(LayerCamera lCam in cameras) {
				lCam.SetSprite(x, y, depth, tile, rotation);
			}
		}
	}

	/************* ANIMATION INFO ****************/
	public class AnimationInfo
	{
		public AnimationInfo(uint[] tileInfoArray, float frameTime, AnimType animType)
		{
			this.tileInfoArray = tileInfoArray;
			this.frameTime = frameTime;
			this.animType = animType;
			this.timer = 0;
			this.frame = 0;
			// direction starts at 1 when there is more than one frame, otherwise 0.
			this.direction = tileInfoArray.Length > 1? 1 : 0;
		}

		public uint[] tileInfoArray;
		public float frameTime;
		public float timer;
		public int frame;
		public AnimType animType;
		public int direction;
	}
}
