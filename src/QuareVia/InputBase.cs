using System.Collections.Generic;
using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// Base of the input controls and the global input gate. A control responds only while it is
	/// active, clicks are enabled and, during a tutorial, the tutorial enabled it or it is exempt.
	/// Each use plays the control's click sound through the playback callback and is reported to
	/// s_tutorialListeners.
	/// </summary>
	public abstract class InputBase : MonoBehaviour
	{
		public delegate void SoundPlayback(AudioClip clip);
		public delegate void TutorialListener(InputBase input);

		/// <summary>
		/// Told of every input used.
		/// </summary>
		public static TutorialListener s_tutorialListeners;

		private static bool s_clicksEnabled = true;
		private static SoundPlayback s_soundPlayback;
		private static bool s_tutorialActive = false;
		private static List<InputBase> s_tutorialInputs = new List<InputBase>();

		[SerializeField]
		private AudioClip m_clickSound;

		private bool m_tutorialExempt;

		public bool tutorialExempt { set { m_tutorialExempt = value; } }

		protected bool accepted { get { return isActiveAndEnabled && s_clicksEnabled && (!s_tutorialActive || m_tutorialExempt || s_tutorialInputs.Contains(this)); } }

		public static void DisableClicks()
		{
			s_clicksEnabled = false;
		}

		public static void EnableClicks()
		{
			s_clicksEnabled = true;
		}

		public static void SetSoundPlayback(SoundPlayback playback)
		{
			s_soundPlayback = playback;
		}

		/// <summary>
		/// Until DeactivateTutorial only inputs passed to EnableTutorialInput, and exempt ones,
		/// respond.
		/// </summary>
		public static void ActivateTutorial()
		{
			s_tutorialActive = true;
			s_tutorialInputs.Clear();
		}

		public static void DeactivateTutorial()
		{
			s_tutorialActive = false;
			s_tutorialInputs.Clear();
		}

		public static void EnableTutorialInput(InputBase input)
		{
			s_tutorialInputs.Add(input);
		}

		/// <summary>
		/// The rect a tutorial pointer is placed on; null when the input has no RectTransform.
		/// </summary>
		public static RectTransform GetTutorialTransform(InputBase input)
		{
			return input.transform as RectTransform;
		}

		/// <summary>
		/// Plays the click sound and reports the use; called after the control acted.
		/// </summary>
		protected void Used()
		{
			if (m_clickSound != null && s_soundPlayback != null)
			{
				s_soundPlayback(m_clickSound);
			}
			if (s_tutorialListeners != null)
			{
				s_tutorialListeners(this);
			}
		}
	}
}
