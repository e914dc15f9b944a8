using System;
using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// Where a tutorial step shows a pointer: offset from the element pointed at and the pointer's
	/// z rotation in degrees.
	/// </summary>
	[Serializable]
	public struct TutorialPointerData
	{
		[SerializeField]
		private bool m_show;
		[SerializeField]
		private Vector3 m_offset;
		[SerializeField]
		private float m_rotation;

		public bool show { get { return m_show; } }
		public Vector3 offset { get { return m_offset; } }
		public float rotation { get { return m_rotation; } }
	}
}
