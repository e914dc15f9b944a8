/*
 * Holds one named tutorial as an ordered list of steps and advances through them. Initialize moves
 * from the unstarted index to step 0. After that, each timer, input, position or popup-hidden
 * event that the current step ends on uninitializes that step and initializes the next one. Once
 * the index reaches the step count, the tutorial is complete and no current step remains; Stop and
 * Interrupt jump straight there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuareVia
{
	[Serializable]
	public class TutorialData
	{
		[Header("Steps")]

		[SerializeField]
		private string m_name;

		[SerializeField]
		private List<TutorialStep> m_steps;


		private TutorialStep m_step;

		/// <summary>
		/// -1 means not started, 0 to Count-1 indexes the running step, and Count means complete.
		/// </summary>
		private int m_stepIndex = -1;
	
		public string name { get { return m_name; } }
		public int stepCount { get { return m_steps.Count; } }

		/// <summary>
		/// Stays true after completion, so a second Initialize on the same object logs and returns.
		/// </summary>
		public bool initialized { get { return m_stepIndex != -1; } }
		public bool complete { get { return m_stepIndex >= m_steps.Count; } }

		public void Initialize(TutorialModel model)
		{
			if (m_steps.Count < 1)
			{
				Debug.LogError("Tutorial has no steps");
				return;
			}

			if (m_stepIndex != -1)
			{
				Debug.LogError("Tutorial already initialized");
				return;
			}

			NextStep(model);
		}

		public void Stop()
		{
			if (m_stepIndex < 0)
			{
				Debug.LogError("Tutorial not initialized");
				return;
			}
			if (m_stepIndex >= m_steps.Count) { return; }

			if (m_step != null) { m_step.Uninitialize(); }
			m_stepIndex = m_steps.Count; // stepIndex +1 overflow
			m_step = null;
		}

		public void Interrupt()
		{
			if (m_stepIndex < 0 || m_stepIndex >= m_steps.Count) { return; }

			if (m_step != null) { m_step.Uninitialize(); }
			m_stepIndex = m_steps.Count; // stepIndex +1 overflow
			m_step = null;
		}

		public void Update(TutorialModel model)
		{
			if (m_step == null) { return; }

			if (m_step.EndAtTime())
			{
				NextStep(model);
			}
		}

		public void InputReceived(TutorialModel model, InputBase input)
		{
			if (m_step == null) { return; }

			if (m_step.EndAtInput(input))
			{
				NextStep(model);
			}
		}

		public void PlayerPosition(TutorialModel model, Int2 position)
		{
			if (m_step == null) { return; }

			if (m_step.EndAtPosition(position))
			{
				NextStep(model);
			}
		}

		public void TutorialHidden(TutorialModel model)
		{
			if (m_step == null) { return; }

			m_step.TutorialHidden(model);

			if (m_step.endOnHide)
			{
				NextStep(model);
			}
		}

		private void NextStep(TutorialModel model)
		{
			if (m_stepIndex >= m_steps.Count)
			{
				Debug.LogError("Tutorial already at last step");
				return;
			}

			if (m_stepIndex >= 0)
			{
				m_step.Uninitialize();
			}

			// Pre-increment. From the last step, e.g. index 2 of 3, the index becomes 3, the step
			// is cleared, and complete turns true.
			if (++m_stepIndex < m_steps.Count)
			{
				m_step = m_steps[m_stepIndex];
				if (m_step != null)
				{
					m_step.Initialize(model);
				}
				else
				{
					Debug.LogError("Tutorial step null: "+m_stepIndex);
				}
			}
			else
			{
				m_step = null;
			}
		}
	}
}
