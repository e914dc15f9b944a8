/*
 * Stores a tile map as a row-major array of MapItem, with cell (x, y) at index x + y * mapSize.x.
 * A negative tile number marks an empty cell. MapItem packs the rotation into the low bits of
 * info. Block edits take inclusive corners and clamp them to the map. Copy, rotate and extract
 * operations work on whole rows or on new MapData instances. Indexing methods do no bounds checks,
 * so callers must pass cells inside mapSize.
 */
using UnityEngine;
using QuareVia;

namespace SpriteTile
{
	[System.Serializable]
	public struct MapItem
	{
		/// <summary>
		/// The low 11 bits hold rotation times 5, giving steps of 0.2 degrees. 359.8 degrees is
		/// stored as 1799, which is below 2047.
		/// </summary>
		const ushort ROTATIONBITS = 2047;
		const ushort ROTATIONBITSINVERSE = 63488; // (0xFFFF ^ ROTATIONBITS)

		public short tile;
		public ushort info; // Contains rotation
		
		public void Set(short tile, float rotation)
		{
			this.tile = tile;
			SetRotation(rotation);
		}
		
		public float GetRotation()
		{
			return (info & ROTATIONBITS) / 5f;
		}
		
		/// <summary>
		/// Only the rotation bits are cleared, so the upper 5 bits of info are kept. -90 wraps to
		/// 270 and is stored as 1350, and the cast truncates, so 90.1 reads back as 90.
		/// </summary>
		public void SetRotation(float rotation)
		{
			info &= ROTATIONBITSINVERSE;
			info |= (ushort)(Mathf.Repeat(rotation, 360) * 5);
		}
	}

	public struct MapElement
	{
		public Int2 position;
		public MapItem item;

		public MapElement(Int2 position, ref MapItem item)
		{
			this.position = position;
			this.item = item;
		}
	}
	
	[System.Serializable]
	public class MapData
	{
		public const int missingTile = -3;
		public const int tempTile = -99;
		public Int2 mapSize;
		public MapItem[] data;
		
		public MapData(Int2 size, bool clear)
		{
			InitializeMap(size, clear);
		}
		
		public int tileSize { get { return mapSize.x * mapSize.y; } }
		
		/// <summary>
		/// Sizes below 1 are raised to 1, so data is never empty. Without clear, every tile stays 0
		/// rather than -1.
		/// </summary>
		public void InitializeMap(Int2 size, bool clear)
		{
			if (size.x < 1) size.x = 1;
			if (size.y < 1) size.y = 1;
			
			mapSize = size;
			data = new MapItem[tileSize];
			if (clear)
			{
				for (int n = 0; n < tileSize; n++)
					data[n].tile = -1;
			}
		}

		public MapItem GetMapItem(Int2 p)
		{
			return data[p.x + p.y * mapSize.x];
		}

		public MapItem GetMapItem(int x, int y)
		{
			return data[x + y * mapSize.x];
		}


		public MapElement GetMapElement(Int2 p)
		{
			// MapElement stores a copy of the item, so changes to it reach the map only through
			// SetMapElement.
			return new MapElement(p, ref data[p.x + p.y * mapSize.x]);
		}

		public void SetMapElement(ref MapElement b)
		{
			data[b.position.x + b.position.y * mapSize.x] = b.item;
		}
		
		public short GetTile(int x, int y)
		{
			return data[x + y * mapSize.x].tile;
		}
		
		public short GetTile(Int2 p)
		{
			return data[p.x + p.y * mapSize.x].tile;
		}
		
		public void SetTile(Int2 p, short t)
		{
			int index = (p.x + p.y * mapSize.x);
			data[index].tile = t;
		}
		
		public void SetTile(Int2 p, short t, float rotation)
		{
			int index = (p.x + p.y * mapSize.x);
			data[index].Set(t, rotation);
		}
		
		public void SetTileBlock(Int2 p1, Int2 p2, short t)
		{
			// After clamping, a corner with p1 greater than p2 on an axis makes that loop run zero
			// times.
			Clamp(ref p1, ref p2);
			for (int yy = p1.y; yy <= p2.y; yy++)
			{
				int rowStart = yy * mapSize.x;
				for (int xx = p1.x; xx <= p2.x; xx++)
				{
					int ind = xx + rowStart;
					data[ind].tile = t;
				}
			}
		}

		public void SetTileBlock(Int2 p1, Int2 p2, short t, float rotation)
		{
			Clamp(ref p1, ref p2);
			for (int yy = p1.y; yy <= p2.y; yy++)
			{
				int rowStart = yy * mapSize.x;
				for (int xx = p1.x; xx <= p2.x; xx++)
				{
					int ind = xx + rowStart;
					data[ind].Set(t, rotation);
				}
			}
		}

		// Specific block manipulation functions
		public void CopyBlockTo(Int2 p1, Int2 p2, MapData dest, Int2 destPos, bool skipEmpties, bool delete)
		{
			// The counters start one short and are pre-incremented so that continue still advances
			// them. A destPos.x of -2 drops the first two source columns. The source rectangle is
			// not clamped.
			int yD = destPos.y - 1;
			for (int y = p1.y; y <= p2.y; y++)
			{
				if (++yD < 0) continue; // Block above
				if (yD >= dest.mapSize.y) break; // Block below
				
				int xD = destPos.x - 1;
				for (int x = p1.x; x <= p2.x; x++)
				{
					if (++xD < 0) continue; // Block left
					if (xD >= dest.mapSize.x) break; // Block right
					
					int index = x + y * mapSize.x;
					int destIndex = xD + yD * dest.mapSize.x;
					
					// skipEmpties leaves the destination untouched under negative source tiles.
					// delete writes an empty tile with rotation 0 instead of copying.
					if (skipEmpties && data[index].tile < 0) continue;
					if (!delete) dest.data[destIndex] = data[index];
					else dest.data[destIndex].Set(-1, 0);
				}
			}
		}
		
		/// <summary>
		/// Width and height swap. Turning left a 3-wide, 2-high map, source (0,0) goes to (0,2),
		/// (2,0) to (0,0), and (0,1) to (1,2). Only tile and rotation carry over, with the rotation
		/// shifted by 90 degrees and wrapped, and the other info bits start at zero.
		/// </summary>
		public MapData GetRotated(bool left)
		{
			float rotOffs = left ? 90 : -90;
			MapData copy = new MapData(new Int2(mapSize.y, mapSize.x), false);
			int targetX = left ? 0 : copy.mapSize.x - 1;
			int xMult = left ? 1 : -1;
			for (int x = 0; x < mapSize.y; x++)
			{
				int targetY = left ? copy.mapSize.y - 1 : 0;
				int yMult = left ? -1 : 1;
				for (int y = 0; y < mapSize.x; y++)
				{
					int src = y + x * mapSize.x;
					int dst = targetX + targetY * copy.mapSize.x;
					MapItem mapItem = data[src];
					copy.data[dst].Set(mapItem.tile, mapItem.GetRotation() + rotOffs);
					targetY += yMult;
				}
				targetX += xMult;
			}
			return copy;
		}
		
		public float GetRotation(Int2 p)
		{
			return GetRotation(p.x, p.y);
		}
		
		public float GetRotation(int x, int y)
		{
			return data[x + y * mapSize.x].GetRotation();
		}
		
		public void SetRotation(Int2 p, float rotation)
		{
			SetRotation(p.x, p.y, rotation);
		}
		
		public void SetRotation(int x, int y, float rotation)
		{
			data[x + y * mapSize.x].SetRotation(rotation);
		}

		public void SetRotationBlock(Int2 p1, Int2 p2, float rotation)
		{
			Clamp(ref p1, ref p2);
			for (int yy = p1.y; yy <= p2.y; yy++)
			{
				int rowStart = yy * mapSize.x;
				for (int xx = p1.x; xx <= p2.x; xx++)
				{
					int ind = xx + rowStart;
					data[ind].SetRotation(rotation);
				}
			}
		}

		public MapData GetBlock(Int2 p1, Int2 p2)
		{
			// Corners are inclusive and not clamped. p1 = (2,1) and p2 = (4,3) give a 3x3 block,
			// copied one row at a time.
			MapData mapData = new MapData(p2 - p1 + Int2.ONE, false);
			
			int ind = 0;
			for (int yy = p1.y; yy <= p2.y; yy++)
			{
				int offset = p1.x + yy * mapSize.x;
				int offset2 = ind++ * mapData.mapSize.x;
				System.Array.Copy(data, offset, mapData.data, offset2, mapData.mapSize.x);
			}
			return mapData;
		}
		
		public void SetBlock(Int2 p, MapData mapData)
		{
			// The whole block must fit inside this map starting at p, because rows are copied with
			// Array.Copy.
			int yLimit = p.y + mapData.mapSize.y, ind = 0;
			for (int yy = p.y; yy < yLimit; yy++)
			{
				int offset = p.x + yy * mapSize.x;
				int offset2 = ind++ * mapData.mapSize.x;
				System.Array.Copy(mapData.data, offset2, data, offset, mapData.mapSize.x);
			}
		}
		
		// Sprite set and delete functions
		public bool RemoveTile(short tile)
		{
			bool removed = false;
			int c = data.Length;
			for (int n = 0; n < c; ++n)
			{
				if (data[n].tile == tile)
				{
					data[n].tile = -1;
					removed = true;
				}
				else if (data[n].tile > tile)
				{
					--data[n].tile;
					removed = true;
				}
			}
			return removed;
		}
		
		public void DeleteSpriteSetTiles()
		{
			int len = data.Length;
			for (int tD = 0; tD < len; tD++)
				data[tD].tile = -1;
		}
		
		public void Clamp(ref Int2 p1, ref Int2 p2)
		{
			p1.x = Mathf.Clamp(p1.x, 0, mapSize.x - 1);
			p1.y = Mathf.Clamp(p1.y, 0, mapSize.y - 1);
			p2.x = Mathf.Clamp(p2.x, 0, mapSize.x - 1);
			p2.y = Mathf.Clamp(p2.y, 0, mapSize.y - 1);
		}
		
		/// <summary>
		/// Flips the rows vertically, so with three rows row 0 becomes row 2 and row 2 becomes row
		/// 0. The result is built in a copy and then written back.
		/// </summary>
		public void Invert()
		{
			MapItem[] copy = new MapItem[data.Length];
			int sourceOffset = data.Length - mapSize.x;
			int destinationOffset = 0;
			while (destinationOffset < data.Length)
			{
				System.Array.Copy(data, destinationOffset, copy, sourceOffset, mapSize.x);
				sourceOffset -= mapSize.x;
				destinationOffset += mapSize.x;
			}
			System.Array.Copy(copy, data, data.Length);
		}
	}
}
