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

		/// <summary>
		/// A press as a touch makes it: refused while the toggle is not interactable or the gate
		/// is closed, else flips the state, plays the click sound and reports the use.
		/// </summary>
		public void Click()
		{
			if (m_uiToggle.interactable && accepted)
			{
				m_uiToggle.isOn = !m_uiToggle.isOn;
				Used();
			}
		}
	}
}
