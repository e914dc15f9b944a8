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
	}
}
