using System.Collections.Generic;
using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// A pooled GameObject used as a transform container. Free containers wait inactive under a
	/// pool root kept across scene loads; a container taken without a parent sits at that root.
	/// Position, eulerAngles and scale are local to the parent. Children must be released before
	/// their parent.
	/// </summary>
	public class ContainerCache
	{
		/// <summary>
		/// The pool of plain containers. Initialize fills it; when empty it grows by the given
		/// step.
		/// </summary>
		public static class ContainerPool
		{
			private static Pool<ContainerCache> s_pool = new Pool<ContainerCache>(() => new ContainerCache());

			public static void Initialize(int size, int grow)
			{
				s_pool.Initialize(size, grow);
			}

			public static ContainerCache TakeFrom(string name, ContainerCache parent = null)
			{
				return s_pool.TakeFrom(name, parent);
			}

			internal static void Release(ContainerCache container)
			{
				s_pool.Release(container);
			}
		}

		/// <summary>
		/// Free caches of one kind, made by make: Initialize fills it anew, and an empty pool grows
		/// by the step.
		/// </summary>
		protected class Pool<T> where T : ContainerCache
		{
			private List<T> m_free = new List<T>();
			private int m_grow = 1;
			private System.Func<T> m_make;

			public Pool(System.Func<T> make)
			{
				m_make = make;
			}

			public void Initialize(int size, int grow)
			{
				m_free.Clear();
				m_grow = grow;
				for (int i = 0; i < size; ++i)
				{
					m_free.Add(m_make());
				}
			}

			public T TakeFrom(string name, ContainerCache parent)
			{
				if (m_free.Count < 1)
				{
					Initialize(m_grow, m_grow);
				}
				T cache = m_free[m_free.Count - 1];
				m_free.RemoveAt(m_free.Count - 1);
				cache.Take(name, parent);
				return cache;
			}

			public void Release(T cache)
			{
				m_free.Add(cache);
			}
		}

		private static GameObject s_root;

		private GameObject m_self;
		private ContainerCache m_parent;

		protected ContainerCache()
		{
			if (s_root == null)
			{
				s_root = new GameObject("Pool");
				Object.DontDestroyOnLoad(s_root);
			}
			m_self = new GameObject();
			m_self.SetActive(false);
			m_self.transform.SetParent(s_root.transform, false);
		}

		public GameObject self { get { return m_self; } }
		public bool active { get { return m_self.activeSelf; } set { m_self.SetActive(value); } }
		public Vector3 position { get { return m_self.transform.localPosition; } set { m_self.transform.localPosition = value; } }
		public Vector3 eulerAngles { get { return m_self.transform.localEulerAngles; } set { m_self.transform.localEulerAngles = value; } }
		public Vector3 scale { get { return m_self.transform.localScale; } set { m_self.transform.localScale = value; } }

		public ContainerCache parent
		{
			get { return m_parent; }
			set
			{
				m_parent = value;
				m_self.transform.SetParent(value != null ? value.m_self.transform : s_root.transform, false);
			}
		}

		public void Set(Vector3 position, Vector3 eulerAngles, Vector3 scale, BoolActive active)
		{
			this.position = position;
			this.eulerAngles = eulerAngles;
			this.scale = scale;
			this.active = active == BoolActive.ACTIVE;
		}

		/// <summary>
		/// Hides the container, moves it back to the pool root and returns it to its pool.
		/// </summary>
		public virtual void Release()
		{
			Free();
			ContainerPool.Release(this);
		}

		protected void Free()
		{
			active = false;
			parent = null;
		}

		protected void Take(string name, ContainerCache parent)
		{
			m_self.name = name;
			this.parent = parent;
		}
	}
}
