using System;
using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// An input a tutorial step works with: enabled while the step runs, optionally ending the
	/// step when used, optionally pointed at.
	/// </summary>
	[Serializable]
	public struct TutorialInput
	{
		[SerializeField]
		private InputBase m_input;
		[SerializeField]
		private bool m_enable;
		[SerializeField]
		private bool m_endOnClick;
		[SerializeField]
		private TutorialPointerData m_pointer;

		public InputBase input { get { return m_input; } }
		public bool enable { get { return m_enable; } }
		public bool endOnClick { get { return m_endOnClick; } }
		public TutorialPointerData pointer { get { return m_pointer; } }
	}
}
