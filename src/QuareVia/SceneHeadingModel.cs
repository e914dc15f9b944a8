/*
 * Sets a scene heading's text, or hides the heading object and logs an error when the text is
 * empty; the exit model is initialized either way.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class SceneHeadingModel : MonoBehaviour
	{
		[SerializeField]
		private Text m_headingText;

		[SerializeField]
		private SceneExitModel m_exitModel;


		public void Initialize(string heading, SceneExitModel.CanExitCheck canExitCheck = null)
		{
			if (string.IsNullOrEmpty(heading))
			{
				gameObject.SetActive(false);
				Debug.LogError("Scene header text missing");
			}
			else
			{
				m_headingText.text = heading;
			}

			m_exitModel.Initialize(canExitCheck);
		}
	}
}
