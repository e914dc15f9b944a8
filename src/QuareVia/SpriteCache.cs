using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// A pooled container holding a SpriteRenderer; layer and order are its sorting layer and
	/// sorting order.
	/// </summary>
	public class SpriteCache : ContainerCache
	{
		/// <summary>
		/// The pool of sprite containers. Initialize fills it; when empty it grows by the given
		/// step.
		/// </summary>
		public static class SpritePool
		{
			private static Pool<SpriteCache> s_pool = new Pool<SpriteCache>(() => new SpriteCache());

			public static void Initialize(int size, int grow)
			{
				s_pool.Initialize(size, grow);
			}

			public static SpriteCache TakeFrom(string name, ContainerCache parent)
			{
				return s_pool.TakeFrom(name, parent);
			}

			internal static void Release(SpriteCache sprite)
			{
				s_pool.Release(sprite);
			}
		}

		private SpriteRenderer m_renderer;

		private SpriteCache()
		{
			m_renderer = self.AddComponent<SpriteRenderer>();
		}

		public Sprite sprite { get { return m_renderer.sprite; } set { m_renderer.sprite = value; } }
		public Material material { set { m_renderer.material = value; } }
		public Color color { set { m_renderer.color = value; } }
		public string layer { set { m_renderer.sortingLayerName = value; } }
		public int order { set { m_renderer.sortingOrder = value; } }

		public void Set(Sprite sprite, Material material, Color color, string sortingLayer, int sortingOrder)
		{
			m_renderer.sprite = sprite;
			m_renderer.material = material;
			m_renderer.color = color;
			m_renderer.sortingLayerName = sortingLayer;
			m_renderer.sortingOrder = sortingOrder;
		}

		/// <summary>
		/// Copies the transform into a snapshot, to be changed and written back with Set.
		/// </summary>
		public void Get(ref TransformCache transform)
		{
			transform = new TransformCache(position, eulerAngles, scale);
		}

		public void Set(TransformCache transform)
		{
			position = transform.position;
			eulerAngles = transform.eulerAngles;
			scale = transform.scale;
		}

		public override void Release()
		{
			Free();
			SpritePool.Release(this);
		}
	}
}
