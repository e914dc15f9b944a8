using UnityEngine;

namespace FunSound
{
	/// <summary>
	/// A sound asset: an audio clip with the volume it plays at.
	/// </summary>
	public class SoundClip : ScriptableObject
	{
		[SerializeField]
		private AudioClip m_clip;
		[SerializeField]
		private float m_volume = 1f;

		public AudioClip clip { get { return m_clip; } }
		public float volume { get { return m_volume; } }
	}
}
