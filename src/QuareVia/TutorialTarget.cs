using System;
using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// What a tutorial step highlights: a map cell shown by the tutorial actor (0 in either
	/// coordinate means none), optionally ending the step when the player reaches it, and a UI
	/// element to point at.
	/// </summary>
	[Serializable]
	public struct TutorialTarget
	{
		[SerializeField]
		private Vector2Int m_gamePosition;
		[SerializeField]
		private bool m_endOnPosition;
		[SerializeField]
		private RectTransform m_uiElement;
		[SerializeField]
		private TutorialPointerData m_uiPointer;

		public Vector2Int gamePosition { get { return m_gamePosition; } }
		public bool endOnPosition { get { return m_endOnPosition; } }
		public RectTransform uiElement { get { return m_uiElement; } }
		public TutorialPointerData uiPointer { get { return m_uiPointer; } }
	}
}
