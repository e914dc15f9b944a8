/*
 * Serialized render settings for an aspect: the animation asset, the edge size and a position
 * scale. CreateTrail passes this struct to the animation, which picks the trail by edge size, and
 * returns null when there is no animation.
 */
using UnityEngine;
using System;

namespace Dungeon
{
	// DATA FOR RENDERING BORDERS AND TRAILS
	[Serializable]
	public struct AspectRenderData
	{
		[SerializeField]
		private AspectAnimation m_aspectAnim;
		[SerializeField]
		private AspectAnimation.Size m_edgeSize;
		[SerializeField]
		private float m_positionScale;

		public AspectAnimation aspectAnim { get { return m_aspectAnim; } }
		public AspectAnimation.Size edgeSize { get { return m_edgeSize; } }
		public float positionScale { get { return m_positionScale; } }

		public ParticleSystem CreateTrail(Transform parent, string layer)
		{
			if (m_aspectAnim != null)
				return m_aspectAnim.CreateTrail(parent, this, layer);

			return null;
		}
	}
}
