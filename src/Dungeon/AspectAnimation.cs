/*
 * Asset that prepares the UI and sprite materials for an aspect, tints them over time, and spawns
 * trail particles. Initialze must run before the materials are read or Animate is called: it picks
 * either one shared material for both uses or separate UI and sprite materials, copying a prefab
 * when its copy flag is set. Animate then advances a timer on each call and writes pulsing
 * multiply and add colors into the selected materials. CreateTrail is reached through
 * AspectRenderData to clone the trail prefab for an edge size.
 */
using UnityEngine;

namespace Dungeon
{
	// USED BY ASPECTRENDERDATA FOR RENDERING BORDERS AND TRAILS
	public class AspectAnimation : ScriptableObject
	{
		public const string RESOURCE_FOLDER = "Dungeon/Aspects/Anim";

		public enum Size
		{
			SMALL,
			MEDIUM,
			LARGE
		}

		public enum Animated
		{
			NONE,
			UI,
			SPRITE,
			BOTH
		}

		[SerializeField]
		[Header("Materials")]
		private Material m_sharedPrefab;
		[SerializeField]
		private bool m_sharedCopy;

		[SerializeField]
		private Material m_uiPrefab;
		[SerializeField]
		private bool m_uiCopy;

		[SerializeField]
		private Material m_spritePrefab;
		[SerializeField]
		private bool m_spriteCopy;

		[SerializeField]
		[Header("Animation")]
		private AspectAnimation.Animated m_animated;
		[SerializeField]
		private string m_multiplyProperty;
		[SerializeField]
		private Color m_multiplyColor;
		[SerializeField]
		private string m_addProperty;
		[SerializeField]
		private Color m_addColor;
		[SerializeField]
		private float m_animDelay;
		[SerializeField]
		private float m_animTime;

		[SerializeField]
		[Header("Trail Effect")]
		private ParticleSystem m_trailSystemSmall;
		[SerializeField]
		private ParticleSystem m_trailSystemMedium;
		[SerializeField]
		private ParticleSystem m_trailSystemLarge;
		[SerializeField]
		private Color m_trailColor;

		/// <summary>
		/// Materials chosen by Initialze; when no copy is made they are the prefab Material itself,
		/// so color changes then reach every user of that prefab.
		/// </summary>
		private Material m_uiMaterial;
		private Material m_spriteMaterial;
		/// <summary>
		/// Timers advanced by Animate: the delay counts down first, then the animation time counts
		/// up.
		/// </summary>
		private float m_currentDelay;
		private float m_currentAnim;

		public Material uiMaterial { get { return m_uiMaterial; } }
		public Material spriteMaterial { get { return m_spriteMaterial; } }

		public void Initialze()
		{
			if (m_sharedPrefab != null)
			{
				if (m_uiPrefab != null || m_uiCopy || m_spritePrefab != null || m_spriteCopy)
				{
					Debug.LogWarning("Ignoring aspect animation UI and sprite prefabs for shared: " + name);
				}

				// In shared mode both materials are the same object, so BOTH is reduced to UI to
				// set its colors once per call.
				if (m_animated == AspectAnimation.Animated.BOTH)
				{
					Debug.LogWarning("Ignoring aspect animation BOTH for shared: " + name);
					m_animated = AspectAnimation.Animated.UI;
				}

				if (m_sharedCopy)
					m_uiMaterial = Instantiate<Material>(m_sharedPrefab);
				else
					m_uiMaterial = m_sharedPrefab;

				m_spriteMaterial = m_uiMaterial;
			}
			else
			{
				if (m_uiPrefab != null && m_uiCopy)
					m_uiMaterial = Instantiate<Material>(m_uiPrefab);
				else
					m_uiMaterial = m_uiPrefab;

				if (m_spritePrefab != null && m_spriteCopy)
					m_spriteMaterial = Instantiate<Material>(m_spritePrefab);
				else
					m_spriteMaterial = m_spritePrefab;
			}

			m_currentDelay = 0.0f;
			m_currentAnim = 0.0f;
		}

		public ParticleSystem CreateTrail(Transform parent, AspectRenderData data, string layer)
		{
			ParticleSystem system = null;
			// A size with no prefab assigned logs and returns null.
			switch (data.edgeSize)
			{
				case AspectAnimation.Size.SMALL:
					system = m_trailSystemSmall;
					break;
				case AspectAnimation.Size.MEDIUM:
					system = m_trailSystemMedium;
					break;
				case AspectAnimation.Size.LARGE:
					system = m_trailSystemLarge;
					break;
			}

			if (system == null)
			{
				Debug.LogError("Aspect animation trail missing: " + name + " size " + data.edgeSize);
				return null;
			}

			var trail = Instantiate(system);
			if (trail != null)
			{
				trail.transform.SetParent(parent);

				var renderer = trail.GetComponent<Renderer>();
				renderer.sortingLayerName = layer;

				trail.startColor = m_trailColor;
			}
			else
			{
				Debug.LogError("Aspect animation trail create failed: " + name);
			}

			return trail;
		}

		public void Animate()
		{
			if (m_animated == AspectAnimation.Animated.NONE)
				return;

			if (m_currentDelay > 0)
			{
				m_currentDelay -= Time.deltaTime;
			}
			else
			{
				Color multiply = Color.white;
				Color add = Color.clear;

				m_currentAnim += Time.deltaTime;

				// One cycle lasts twice m_animTime: PingPong rises to m_animTime and falls back,
				// so percent goes 0 to 1 to 0. With m_animTime 0.5, m_currentAnim values of 0.25
				// and 0.75 both give percent 0.5.
				if (m_currentAnim < m_animTime + m_animTime)
				{
					float percent = Mathf.PingPong(m_currentAnim, m_animTime) / m_animTime;
					multiply = Color.Lerp(multiply, m_multiplyColor, percent);
					add = Color.Lerp(add, m_addColor, percent);
				}
				else
				{
					// At cycle end the colors stay at white and clear, which resets the tint, and
					// the delay restarts.
					m_currentAnim = 0;
					m_currentDelay = m_animDelay;
				}

				if (m_animated == AspectAnimation.Animated.BOTH || m_animated == AspectAnimation.Animated.UI)
				{
					m_uiMaterial.SetColor(m_multiplyProperty, multiply);
					m_uiMaterial.SetColor(m_addProperty, add);
				}

				if (m_animated == AspectAnimation.Animated.BOTH || m_animated == AspectAnimation.Animated.SPRITE)
				{
					m_spriteMaterial.SetColor(m_multiplyProperty, multiply);
					m_spriteMaterial.SetColor(m_addProperty, add);
				}
			}
		}
	}
}
