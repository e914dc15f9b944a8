using UnityEngine;

namespace FunSound
{
	/// <summary>
	/// A sound player on a prefab. It keeps the clip it plays and the volume scale it plays it at;
	/// a new Play replaces what was playing and Stop clears it. Nothing is sent to an audio device.
	/// </summary>
	public class SoundSource : MonoBehaviour
	{
		private AudioClip m_clip;
		private float m_volumeScale;

		public void Play(AudioClip clip)
		{
			Play(clip, 1f);
		}

		public void Play(AudioClip clip, float volumeScale)
		{
			m_clip = clip;
			m_volumeScale = volumeScale;
		}

		/// <summary>
		/// A missing sound plays nothing.
		/// </summary>
		public void Play(SoundClip sound)
		{
			if (sound != null)
			{
				Play(sound.clip, sound.volume);
			}
		}

		public void Stop()
		{
			m_clip = null;
		}

		/// <summary>
		/// Stops every active source.
		/// </summary>
		public static void StopAll()
		{
			foreach (SoundSource source in FindObjectsOfType(typeof(SoundSource)))
			{
				source.Stop();
			}
		}
	}
}
