/*
 * A tutorial text popup that shows and hides by toggling its own game object. It relays its next,
 * skip and disable buttons to handlers from TutorialModel. Initialize has to run before any button
 * is pressed; a missing handler is logged, and its button then does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class TutorialPopupModel : MonoBehaviour
	{
		[SerializeField]
		private Text m_text;

		private TutorialModel.SkipHandler m_nextHandler;
		private TutorialModel.SkipHandler m_skipHandler;
		private TutorialModel.SkipHandler m_disableHandler;


		/// <summary>
		/// Uses activeSelf, so it reflects this object's own flag even when a parent is inactive.
		/// </summary>
		public bool isActive { get { return gameObject.activeSelf; } }


		public void Initialize(TutorialModel.SkipHandler nextHandler, TutorialModel.SkipHandler skipHandler, TutorialModel.SkipHandler disableHandler)
		{
			m_nextHandler = nextHandler;
			m_skipHandler = skipHandler;
			m_disableHandler = disableHandler;

			if (m_nextHandler == null)
			{
				Debug.LogError("TutorialPopupModel next handler missing");
			}
			if (m_skipHandler == null)
			{
				Debug.LogError("TutorialPopupModel skip handler missing");
			}
			if (m_disableHandler == null)
			{
				Debug.LogError("TutorialPopupModel disable handler missing");
			}
		}

		public void Show(string text)
		{
			// Empty text is logged, but it is still assigned and the popup still activates.
			if (string.IsNullOrEmpty(text))
			{
				Debug.LogError("TutorialPopupModel text missing");
			}

			m_text.text = text;

			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnNextButton()
		{
			if (m_nextHandler != null)
			{
				m_nextHandler();
			}
		}

		public void OnSkipButton()
		{
			if (m_skipHandler != null)
			{
				m_skipHandler();
			}
		}

		public void OnDisableButton()
		{
			if (m_disableHandler != null)
			{
				m_disableHandler();
			}
		}
	}
}
