using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	/// <summary>
	/// A uGUI button behind the input gate; its handlers are wired to uiButton.onClick.
	/// </summary>
	public class InputButton : InputBase
	{
		[SerializeField]
		private Button m_uiButton;

		public Button uiButton { get { return m_uiButton; } }
		public bool targetInteractable { set { m_uiButton.interactable = value; } }

		/// <summary>
		/// A press as a touch makes it: refused while the button is not interactable or the gate
		/// is closed, else runs onClick, plays the click sound and reports the use.
		/// </summary>
		public void Click()
		{
			if (m_uiButton.interactable && accepted)
			{
				m_uiButton.onClick.Invoke();
				Used();
			}
		}
	}
}
