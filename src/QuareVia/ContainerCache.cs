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
			private static List<ContainerCache> s_free = new List<ContainerCache>();
			private static int s_grow = 1;

			public static void Initialize(int size, int grow)
			{
				s_free.Clear();
				s_grow = grow;
				for (int i = 0; i < size; ++i)
				{
					s_free.Add(new ContainerCache());
				}
			}

			public static ContainerCache TakeFrom(string name, ContainerCache parent = null)
			{
				if (s_free.Count < 1)
				{
					Initialize(s_grow, s_grow);
				}
				ContainerCache container = s_free[s_free.Count - 1];
				s_free.RemoveAt(s_free.Count - 1);
				container.Take(name, parent);
				return container;
			}

			internal static void Release(ContainerCache container)
			{
				s_free.Add(container);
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
