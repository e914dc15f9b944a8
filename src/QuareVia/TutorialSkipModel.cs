/*
 * One edge overlay whose visibility is its game object's active flag. Its button calls the handler
 * that TutorialModel passed to Initialize.
 */
using UnityEngine;

namespace QuareVia
{
	public class TutorialSkipModel : MonoBehaviour
	{
		private TutorialModel.SkipHandler m_skipHandler;


		public bool isActive { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }


		public void Initialize(TutorialModel.SkipHandler skipHandler)
		{
			m_skipHandler = skipHandler;

			if (m_skipHandler == null)
			{
				Debug.LogError("TutorialSkipModel handler missing");
			}
		}

		public void OnSkipButton()
		{
			if (m_skipHandler != null)
			{
				m_skipHandler();
			}
		}
	}
}
