/*
 * Shows one TileLayer through a fixed grid of LayerSprites that covers the camera view plus a
 * border, used as a ring buffer: map cell (x, y) always lands in slot (y mod rows, x mod columns).
 * CacheSprites measures the view, builds or resizes the grid and places the slots. MoveCamera
 * calls it again when zoom or camera z changes; otherwise it repaints only the rows and columns
 * that have just come into view. RefreshSprites repaints every visible cell, and
 * SetSprite/SetOverlay change one cell if it is on screen. pLowerLeft and pUpperRight hold the
 * visible cell range, clamped to the map, and link all of these.
 */
using DraleLin;
using QuareVia;
using UnityEngine;
using System.Collections.Generic;

namespace SpriteTile
{
	public class LayerCamera
	{
		TileLayer m_layer;
		public Int2 pLowerLeft, pUpperRight;
		TileCamera cam;
		List<List<LayerSprites>> m_sprites = new List<List<LayerSprites>>();
		
		TileMap.Cell[] m_getCache;
		Int2 m_viewSize;
		Int2 m_lastCamPos;
		float m_lastCameraZ;
		float m_lastCameraSize;
		Vector3 m_camPosCache;

		public LayerCamera(TileCamera camera, TileLayer layer)
		{
			m_layer = layer;
			// Reused by UpdateTileObject for each GetCells call, with one entry per map depth.
			m_getCache = new TileMap.Cell[m_layer.mapDepth];
			cam = camera;
			// Initial z and orthographic size, which MoveCamera compares against to detect a zoom
			// change.
			m_lastCameraZ = cam.camTransform.position.z;
			m_lastCameraSize = cam.cam.orthographicSize;
		}

		/// <summary>
		/// With update false, a fresh row list and cell are appended for every visible row and
		/// column. With update true, existing slots are reused, grown or deactivated to fit.
		/// Returns true when the grid was laid out again.
		/// </summary>
		public bool CacheSprites(bool update, bool cameraChange)
		{   
			bool createSprites = false;
			
			Vector3 savedCamPos = cam.camTransform.position;
			Vector3 setCamPos = cam.camTransform.position;

			
			if (m_layer.offset != Vector3.zero)
				cam.camTransform.position -= new Vector3(m_layer.offset.x, m_layer.offset.y, 0f);
			
			// ScreenToWorldPoint needs the distance from the camera, so a camera at z = -10 looks
			// at the plane z = 0.
			float camDistance = -cam.camTransform.position.z;
			Vector3 bl = cam.cam.ScreenToWorldPoint(new Vector3(Screen.width * cam.cam.rect.x, Screen.height * cam.cam.rect.y, camDistance));
			Vector3 tr = cam.cam.ScreenToWorldPoint(new Vector3(Screen.width * cam.cam.rect.x + Screen.width * cam.cam.rect.width, Screen.height * cam.cam.rect.y + Screen.height * cam.cam.rect.height, camDistance));
			
			// East and north bounds are exclusive. With bl.x = 3.2, tr.x = 10.7 and addBorder 1,
			// ww = 2 - 1 = 1 and we = 13 + 1 = 14, giving 13 columns.
			int ww = (int)Mathf.Round(bl.x - 1) - cam.addBorder, we = (int)Mathf.Round(tr.x + 2) + cam.addBorder;
			int ws = (int)Mathf.Round(bl.y - 1) - cam.addBorder, wn = (int)Mathf.Round(tr.y + 2) + cam.addBorder;

			Int2 viewSize = new Int2(we - ww, wn - ws);
			
			// An unchanged size needs no relayout, and MoveCamera handles pure panning.
			if (update && viewSize == m_viewSize)
			{
				cam.camTransform.position = setCamPos;
				return false;
			}
			createSprites = true;
			m_viewSize = viewSize;
			
			int mapWidth = m_layer.mapSize.x, mapHeight = m_layer.mapSize.y;
			m_lastCamPos = new Int2(ww, ws);
			
			int zc = 0;
			for (int zD = ws; zD < wn; zD++)
			{
				List<LayerSprites> list;
				if (!update || zc >= m_sprites.Count)
				{
					list = new List<LayerSprites>();
					m_sprites.Add(list);
				}
				else list = m_sprites[zc];
				
				int xc = 0;
				for (int xD = ww; xD < we; xD++)
				{
					if (!update || (update && xc >= list.Count))
					{
						LayerSprites spr = new LayerSprites(m_layer.mapLayers, m_layer.scale, m_layer.container);
						list.Add(spr);
					}
					else list[xc].active = true;
					xc++;
				}
				
				// Slots beyond the new width stay allocated but are hidden after the view shrinks.
				if (xc < list.Count)
				{
					for (int j = xc; j < list.Count; j++)
						list[j].active = false;
				}
				zc++;
			}

			if (update && zc < m_sprites.Count)
			{
				for (int iD = zc; iD < m_sprites.Count; iD++)
				{
					List<LayerSprites> list = m_sprites[iD];
					for (int j = 0; j < list.Count; j++)
						list[j].active = false;
				}
			}
			

			float y = ws;
			// The first slot is chosen so row ws lands where the % indexing elsewhere expects it.
			// Repeat keeps negatives in range: ws = -3 with 10 rows gives slot 7.
			int rowValidIndex = (int)Mathf.Repeat(ws, m_viewSize.y);
			Vector3 vct = Vector3.zero;
			for (int zD = ws; zD < wn; zD++)
			{
				List<LayerSprites> curRow = m_sprites[rowValidIndex];
				float x = ww;
				int colValidIndex = (int)Mathf.Repeat(ww, m_viewSize.x);
				for (int xD = ww; xD < we; xD++)
				{
					LayerSprites curSprite = curRow[colValidIndex];
					if (++colValidIndex == m_viewSize.x)
					{
						colValidIndex = 0;
					}
					vct.x = x;
					vct.y = y;
					curSprite.position = vct;
					x++;
				}
				y++;
				if (++rowValidIndex == m_viewSize.y)
				{
					rowValidIndex = 0;
				}
			}

			m_layer.container.position = new Vector3(m_layer.offset.x, m_layer.offset.y, m_layer.container.position.z);
			// pUpperRight uses we - 1 and wn - 1 because those bounds are exclusive.
			pLowerLeft = new QuareVia.Int2(Mathf.Max(ww, 0), Mathf.Max(ws, 0));
			pUpperRight = new QuareVia.Int2(Mathf.Min(we - 1, mapWidth - 1), Mathf.Min(wn - 1, mapHeight - 1));
			m_camPosCache = setCamPos;
			cam.camTransform.position = savedCamPos;
			return createSprites;
		}
		
		public void MoveCamera(Vector3 translation)
		{
			float camZPos = cam.camTransform.position.z;
			float camSize = cam.cam.orthographicSize;
			// A zoom changes the view size, so the grid is rebuilt and fully repainted before the
			// pan check.
			if (camZPos != m_lastCameraZ || camSize != m_lastCameraSize)
			{
				m_lastCameraZ = camZPos;
				m_lastCameraSize = camSize;
				if (CacheSprites(true, false))
					RefreshSprites();
			}
			
			// Here we find the world coordinates of the screen corners
			Vector3 savedCamPos = cam.camTransform.position;
			// Unlike CacheSprites, the whole offset is subtracted here, z included.
			cam.camTransform.position -= m_layer.offset;
			Vector3 bl = cam.cam.ScreenToWorldPoint(new Vector3(Screen.width * cam.cam.rect.x, Screen.height * cam.cam.rect.y, -cam.camTransform.position.z));
			cam.camTransform.position = savedCamPos;
			
			int ww = (int)Mathf.Round(bl.x - 1) - cam.addBorder;
			int ws = (int)Mathf.Round(bl.y - 1) - cam.addBorder;
			
			// Nothing changes unless the rounded lower-left cell moved.
			if (ww == m_lastCamPos.x && ws == m_lastCamPos.y)
				return;
			
			int mapWidth = m_layer.mapSize.x, mapHeight = m_layer.mapSize.y;
			
			pLowerLeft.x = Mathf.Max(ww, 0);
			pLowerLeft.y = Mathf.Max(ws, 0);
			// The view size is unchanged here, so the upper corner comes from the new origin plus
			// m_viewSize.
			pUpperRight.x = Mathf.Min(ww + m_viewSize.x - 1, mapWidth - 1);
			pUpperRight.y = Mathf.Min(ws + m_viewSize.y - 1, mapHeight - 1);
			
			int wn = ws + m_viewSize.y, we = ww + m_viewSize.x;
			int lwn = m_lastCamPos.y + m_viewSize.y, lwe = m_lastCamPos.x + m_viewSize.x;
			
			// Here you can see that the above variables are set according to the new 
			// position of the camera.
			
			Vector3 vct = Vector3.zero;
			vct.y = ws;
			// The bounds are exclusive: row wn and column we would wrap onto the cells of row ws
			// and column ww.
			for (int zD = ws; zD < wn; zD++)
			{
				bool mz = zD <= m_lastCamPos.y || !(zD < lwn); // True if this is a new row
				vct.x = ww;
				for (int xD = ww; xD < we; xD++)
				{
					bool mx = xD <= m_lastCamPos.x || !(xD < lwe); // True if this is a new column
					if (xD >= 0 && xD < mapWidth && zD >= 0 && zD < mapHeight) // Only update valid tiles
					{
						// Cells on rows and columns already shown keep their sprites and
						// positions. Only incoming ones are redrawn and moved.
						if (mx || mz)
						{
							// Panning right by one column reuses the slot that held the column
							// leaving on the left. With 13 columns, cell x = 27 uses slot 1, just
							// as x = 14 did.
							LayerSprites spr = m_sprites[zD % m_viewSize.y][xD % m_viewSize.x];
							UpdateTileObject(xD, zD, spr);
							spr.position = vct;
						}
					}
					vct.x++;
				}
				vct.y++;
			}

			m_lastCamPos.x = ww;
			m_lastCamPos.y = ws;
		}

		/// <summary>
		/// Depends on pLowerLeft, pUpperRight and m_viewSize set by CacheSprites. Each visible
		/// in-map cell is reloaded from the layer.
		/// </summary>
		public void RefreshSprites()
		{
			int max = pUpperRight.y;
			int xMax = pUpperRight.x;
			for (int y = pLowerLeft.y; y <= max; y++)
			{
				for (int x = pLowerLeft.x; x <= xMax; x++)
				{
					LayerSprites spr = m_sprites[y % m_viewSize.y][x % m_viewSize.x];
					UpdateTileObject(x, y, spr);
				}
			}
		}

		public void SetScale(Vector3 scale)
		{
			for (int n = 0; n < m_sprites.Count; ++n)
				for (int nn = 0; nn < m_sprites[n].Count; ++nn)
					m_sprites[n][nn].scale = scale;
		}

		/// <summary>
		/// Calls outside the visible range do nothing. A tile number with no sprite clears that
		/// depth.
		/// </summary>
		public void SetSprite(int x, int y, int depth, uint tile, float rotation)
		{
			Int2 spritePos;
			if (GetSpritePos(x, y, out spritePos))
			{
				LayerSprites spr = m_sprites[spritePos.y][spritePos.x];
				LayerTile lTile = m_layer.GetTile(tile);
				if (lTile != null && lTile.sprite != null)
					spr.SetSprite(depth, lTile.sprite, rotation, lTile.opaque);
				else spr.SetSprite(depth, null, 0, false);
			}
		}

		public void SetOverlay(int x, int y, uint tile, float rotation, Color color)
		{
			Int2 spritePos;
			if (GetSpritePos(x, y, out spritePos))
			{
				LayerSprites spr = m_sprites[spritePos.y][spritePos.x];
				LayerTile lTile = m_layer.GetTile(tile);
				// An alpha of zero hides the overlay, just like a missing tile.
				if (lTile != null && lTile.sprite != null && color.a > 0)
					spr.SetOverlay(lTile.sprite, rotation, lTile.opaque, color);
				else spr.SetOverlay(null, 0f, false, Color.clear);
			}
		}

		public void AnimateTiles() 
		{
		}
		
		/// <summary>
		/// For each depth, an animated tile shows the sprite of its current frame, falling back to
		/// the base tile's sprite if that frame has no tile. The opaque flag always comes from the
		/// base tile.
		/// </summary>
		void UpdateTileObject(int x, int y, LayerSprites sprites)
		{
			m_layer.GetCells(x, y, ref m_getCache);
			
			for (int n = 0; n < m_layer.mapDepth; ++n)
			{
				Sprite sprite = null;
				LayerTile tile = m_layer.GetTile(m_getCache[n].tile);
				if (tile != null)
				{
					AnimationInfo anim = m_layer.GetAnim(m_getCache[n].tile);
					if (anim != null)
					{
						uint animTile = anim.tileInfoArray[anim.frame];
						LayerTile animLayerTile = m_layer.GetTile(animTile);
						sprite = animLayerTile != null ? animLayerTile.sprite : tile.sprite;

					}
					else sprite = tile.sprite;
				}
				
				if (sprite != null)
				{
					sprites.SetSprite(n, sprite, m_getCache[n].rotation, tile.opaque);
				}
				else
				{
					sprites.SetSprite(n, null, 0, false);
				}
			}
		}

		bool GetSpritePos(int x, int y, out Int2 spritePos)
		{
			// The upper bound is inclusive, as in RefreshSprites.
			if (x >= pLowerLeft.x && x <= pUpperRight.x && y >= pLowerLeft.y && y <= pUpperRight.y)
			{
				spritePos.x = x % m_viewSize.x;
				spritePos.y = y % m_viewSize.y;
				return true;
			}
			// The out parameter is zeroed so it is always assigned, even when the cell is off
			// screen.
			spritePos.x = spritePos.y = 0;
			return false;
		}
	}
}
