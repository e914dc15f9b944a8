using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	/// <summary>
	/// A uGUI toggle behind the input gate; its handler is wired to the toggle's onValueChanged.
	/// </summary>
	public class InputToggle : InputBase
	{
		[SerializeField]
		private Toggle m_uiToggle;

		public bool targetInteractable { set { m_uiToggle.interactable = value; } }

		/// <summary>
		/// Sets the state from code; a change raises onValueChanged like a touch does.
		/// </summary>
		public void SetToggle(bool isOn)
		{
			m_uiToggle.isOn = isOn;
		}
	}
}
