using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// Snapshot of a container's local transform, read with SpriteCache.Get and written back with
	/// SpriteCache.Set.
	/// </summary>
	public struct TransformCache
	{
		private Vector3 m_position;
		private Vector3 m_eulerAngles;
		private Vector3 m_scale;

		public TransformCache(Vector3 position, Vector3 eulerAngles, Vector3 scale)
		{
			m_position = position;
			m_eulerAngles = eulerAngles;
			m_scale = scale;
		}

		public Vector3 position { get { return m_position; } set { m_position = value; } }
		public Vector3 eulerAngles { get { return m_eulerAngles; } }
		public Vector3 scale { get { return m_scale; } }
	}
}
