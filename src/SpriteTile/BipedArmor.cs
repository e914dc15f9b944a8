/*
 * Holds the per-part armor sprites and flags that Unity serialization fills in from the Inspector,
 * and exposes them read-only. Nothing in the class changes them at runtime, so an armor is edited
 * only in its serialized data.
 */
using UnityEngine;

namespace SpriteTile
{
	/// <summary>
	/// Sprite set for one armor on the biped's torso, shoulders and arms. Each part's Anim flag
	/// chooses the aspect (animated) material over the default one.
	/// </summary>
	[System.Serializable]
	public class BipedArmor
	{
		[SerializeField]
		private Sprite m_torsoLower;
		[SerializeField]
		private bool m_torsoLowerAnim;
		/// <summary>
		/// The upper torso has one sprite per body variant, male and female, but both share the
		/// single m_torsoUpperAnim flag.
		/// </summary>
		[SerializeField]
		private Sprite m_torsoUpperMale;
		[SerializeField]
		private Sprite m_torsoUpperFemale;
		[SerializeField]
		private bool m_torsoUpperAnim;
		/// <summary>
		/// Left and right sides are stored separately, each in the order shoulder, upper arm, lower
		/// arm, so mirrored parts can have different sprites and flags.
		/// </summary>
		[SerializeField]
		private Sprite m_shoulderLeft;
		[SerializeField]
		private bool m_shoulderLeftAnim;
		[SerializeField]
		private Sprite m_armUpperLeft;
		[SerializeField]
		private bool m_armUpperLeftAnim;
		[SerializeField]
		private Sprite m_armLowerLeft;
		[SerializeField]
		private bool m_armLowerLeftAnim;
		[SerializeField]
		private Sprite m_shoulderRight;
		[SerializeField]
		private bool m_shoulderRightAnim;
		[SerializeField]
		private Sprite m_armUpperRight;
		[SerializeField]
		private bool m_armUpperRightAnim;
		[SerializeField]
		private Sprite m_armLowerRight;
		[SerializeField]
		private bool m_armLowerRightAnim;

		/// <summary>
		/// These are getters only. An unassigned sprite reads as null and an unset flag as false.
		/// </summary>
		public Sprite torsoLower { get { return m_torsoLower; } }
		public bool torsoLowerAnim { get { return m_torsoLowerAnim; } }
		public Sprite torsoUpperMale { get { return m_torsoUpperMale; } }
		public Sprite torsoUpperFemale { get { return m_torsoUpperFemale; } }
		public bool torsoUpperAnim { get { return m_torsoUpperAnim; } }
		public Sprite shoulderLeft { get { return m_shoulderLeft; } }
		public bool shoulderLeftAnim { get { return m_shoulderLeftAnim; } }
		public Sprite armUpperLeft { get { return m_armUpperLeft; } }
		public bool armUpperLeftAnim { get { return m_armUpperLeftAnim; } }
		public Sprite armLowerLeft { get { return m_armLowerLeft; } }
		public bool armLowerLeftAnim { get { return m_armLowerLeftAnim; } }
		public Sprite shoulderRight { get { return m_shoulderRight; } }
		public bool shoulderRightAnim { get { return m_shoulderRightAnim; } }
		public Sprite armUpperRight { get { return m_armUpperRight; } }
		public bool armUpperRightAnim { get { return m_armUpperRightAnim; } }
		public Sprite armLowerRight { get { return m_armLowerRight; } }
		public bool armLowerRightAnim { get { return m_armLowerRightAnim; } }
	}
}
