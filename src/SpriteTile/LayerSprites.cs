/*
 * Holds the display objects of one grid cell: a pooled container under the layer container, one
 * SpriteCache per layer name (indexed by depth), and an overlay cache. Every cache starts inactive
 * with the default material. SetSprite and SetOverlay turn a cache on with a sprite, rotation and
 * material, or off when the sprite is null. An opaque tile uses Tile.opaqueMaterial instead of
 * Tile.defaultMaterial.
 */
using UnityEngine;
using QuareVia;

namespace SpriteTile
{
	public class LayerSprites
	{
		const string OVERLAY_LAYER = "Overlay";
		const int TILE_ORDER = 0;
		ContainerCache m_container;
		SpriteCache[] m_caches;
		SpriteCache m_overlay;


		public LayerSprites(string[] layers, Vector3 scale, ContainerCache container)
		{
			m_container = ContainerCache.ContainerPool.TakeFrom("Cell", container);
			m_container.Set(Vector3.zero, Vector3.zero, scale, BoolActive.ACTIVE);

			m_caches = new SpriteCache[layers.Length];
			for (int n = 0; n < layers.Length; ++n)
			{
				SpriteCache sc = SpriteCache.SpritePool.TakeFrom(layers[n], m_container);
				sc.Set(null, Tile.defaultMaterial, Color.white, layers[n], TILE_ORDER);
				sc.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.INACTIVE);
				m_caches[n] = sc;
			}
			
			m_overlay = SpriteCache.SpritePool.TakeFrom(OVERLAY_LAYER, m_container);
			m_overlay.Set(null, Tile.defaultMaterial, Color.white, OVERLAY_LAYER, TILE_ORDER);
			m_overlay.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.INACTIVE);
		}

		/// <summary>
		/// These forward to the container, so LayerCamera can move, hide or scale a whole cell with
		/// one call.
		/// </summary>
		public bool active { get { return m_container.active; } set { m_container.active = value; } }
		public Vector3 position { get { return m_container.position; } set { m_container.position = value; } }
		public Vector3 scale { get { return m_container.scale; } set { m_container.scale = value; } }

		public void SetSprite(int depth, Sprite sprite, float rotation, bool opaque)
		{
			// A depth outside the layer array is ignored.
			if (depth >= 0 && depth < m_caches.Length)
			{
				if (sprite != null)
				{
					SpriteCache sc = m_caches[depth];
					sc.sprite = sprite;
					sc.material = opaque ? Tile.opaqueMaterial : Tile.defaultMaterial;
					sc.eulerAngles = new Vector3(0f, 0f, rotation);
					sc.active = true;
				}
				else m_caches[depth].active = false;
			}
		}

		public void SetOverlay(Sprite sprite, float rotation, bool opaque, Color color)
		{
			if (sprite != null)
			{
				m_overlay.sprite = sprite;
				m_overlay.material = opaque ? Tile.opaqueMaterial : Tile.defaultMaterial;
				m_overlay.color = color;
				m_overlay.eulerAngles = new Vector3(0f, 0f, rotation);
				m_overlay.active = true;
			}
			else m_overlay.active = false;
		}
	}
}
