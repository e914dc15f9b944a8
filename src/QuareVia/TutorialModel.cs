/*
 * Runs the active tutorial's UI: four edge skip overlays, a text popup and a pointer prefab. It
 * also forwards game events to the current TutorialData. StartTutorial interrupts any unfinished
 * tutorial, starts the new one and records it as completed right away. A step calls ShowTutorial
 * to swap the overlays for the popup, and the popup's next button swaps them back and tells the
 * tutorial it was hidden. The owner calls UpdateTutorial each frame; it stops a completed
 * tutorial, clearing the UI and firing the exit handler once.
 */
using System;
using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// Picks which of the four edge overlays to show. With none set, the data is not valid, and
	/// EnableTutorialPopup falls back to the inspector default.
	/// </summary>
	[Serializable]
	public struct TutorialSkipData
	{
		[SerializeField]
		private bool m_skipTop;
		[SerializeField]
		private bool m_skipLeft;
		[SerializeField]
		private bool m_skipRight;
		[SerializeField]
		private bool m_skipBottom;

		public bool valid { get { return m_skipTop || m_skipLeft || m_skipRight || m_skipBottom; } }

		public bool skipTop { get { return m_skipTop; } }
		public bool skipLeft { get { return m_skipLeft; } }
		public bool skipRight { get { return m_skipRight; } }
		public bool skipBottom { get { return m_skipBottom; } }
	}

	public class TutorialModel : MonoBehaviour
	{
		public delegate void ExitHandler();
		public delegate void SkipHandler();

		[SerializeField]
		private TutorialSkipModel m_skipTop;

		[SerializeField]
		private TutorialSkipModel m_skipLeft;

		[SerializeField]
		private TutorialSkipModel m_skipRight;

		[SerializeField]
		private TutorialSkipModel m_skipBottom;

		[SerializeField]
		private TutorialSkipData m_defaultSkip;

		[SerializeField]
		private TutorialPopupModel m_tutorialPopup;

		[SerializeField]
		private RectTransform m_tutorialPointer;


		private TutorialSkipData m_skipData;

		private TutorialActor m_currentActor;

		private TutorialData m_tutorial;

		private ExitHandler m_exitHandler;

		
		/// <summary>
		/// True only when every inspector reference is set; Awake and most methods log or skip when
		/// it is false.
		/// </summary>
		public bool initialized { get { return m_skipTop != null && m_skipLeft != null && m_skipRight != null && m_skipBottom != null && m_tutorialPopup != null && m_tutorialPointer != null; } }

		public bool inProgress { get { return initialized && m_tutorial != null; } }
		public bool overlayShown { get { return initialized && (m_skipTop.isActive || m_skipLeft.isActive || m_skipRight.isActive || m_skipBottom.isActive); } }
		public bool popupShown { get { return initialized && m_tutorialPopup.isActive; } }


		private void Awake()
		{
			if (initialized)
			{
				// Added only when initialized, matching the removal in OnDestroy, so the static
				// listener list holds no handler for a destroyed model.
				InputBase.s_tutorialListeners += InputReceived;

				m_skipTop.Initialize(OnTutorialSkip);
				m_skipLeft.Initialize(OnTutorialSkip);
				m_skipRight.Initialize(OnTutorialSkip);
				m_skipBottom.Initialize(OnTutorialSkip);

				// Overlays use the default until a popup supplies its own skip data.
				m_skipData = m_defaultSkip;

				m_tutorialPopup.Initialize(OnTutorialNext, OnTutorialSkip, OnTutorialDisable);
			}
			else
			{
				Debug.LogError("TutorialModel inspector member null");
			}
		}

		private void OnDestroy()
		{
			if (initialized)
			{
				InputBase.s_tutorialListeners -= InputReceived;
			}
		}

		public bool StartTutorial(TutorialData tutorial, ExitHandler exitHandler)
		{
			if (!initialized)
			{
				Debug.LogError("TutorialModel uninitialized");
				return false;
			}

			if (tutorial == null)
			{
				Debug.LogError("TutorialModel tutorial missing");
				return false;
			}

			// An unfinished tutorial is interrupted so its current step is uninitialized. Its exit
			// handler is overwritten below and never runs.
			if (m_tutorial != null)
			{
				if (!m_tutorial.complete)
				{
					Debug.LogWarning("TutorialModel interrupting tutorial: "+m_tutorial.name);
					m_tutorial.Interrupt();
				}
				m_tutorial = null;
			}

			m_tutorial = tutorial;
			m_exitHandler = exitHandler;

			// While an earlier popup is still showing, the overlays stay hidden until its next
			// button restores them.
			if (!popupShown)
			{
				EnableTutorialSkip();
			}

			m_tutorial.Initialize(this);

			// Recorded as completed when it starts, so a tutorial the player skips or interrupts
			// still counts.
			TutorialSave.AddComplete(tutorial.name);

			return true;
		}

		public void UpdateTutorial()
		{
			if (initialized && m_tutorial != null && m_tutorial.initialized)
			{
				m_tutorial.Update(this);
		
				// Update can advance past the last step, so completion is checked right after it.
				if (m_tutorial.complete)
				{
					StopTutorial();
				}
			}
		}

		public void StopTutorial()
		{
			if (!initialized)
			{
				Debug.LogError("TutorialModel not initialized");
				return;
			}

			// The popup and overlays are cleared even when no tutorial is running; that case only
			// adds a log.
			DisableTutorialPopup();
			DisableTutorialSkip();

			if (m_tutorial != null && m_tutorial.initialized)
			{
				m_tutorial.Stop();
				m_tutorial = null;
			}
			else
			{
				Debug.LogError("TutorialModel stop not started");
			}

			// The exit handler runs after popup, overlays and tutorial are cleared. It is dropped
			// first, so it fires once and a tutorial it starts keeps its own exit handler.
			if (m_exitHandler != null)
			{
				ExitHandler exitHandler = m_exitHandler;
				m_exitHandler = null;
				exitHandler();
			}
		}

		public void UpdateActor(TutorialActor actor)
		{
			m_currentActor = actor;
		}

		public void UpdatePosition(Int2 position)
		{
			if (m_tutorial != null)
			{
				m_tutorial.PlayerPosition(this, position);
			}
		}

		public bool ShowTutorial(string text, TutorialSkipData skipData)
		{
			if (popupShown)
			{
				Debug.LogError("TutorialModel popup already active");
				return false;
			}

			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			EnableTutorialPopup(text, skipData);
			// The popup replaces the overlays; OnTutorialNext later shows the overlays chosen by
			// the skip data picked here.
			DisableTutorialSkip();

			return true;
		}

		/// <summary>
		/// Needs the popup or an overlay showing. Each call instantiates a new pointer under origin
		/// with a local offset, a world z rotation and unit scale; the copy is not tracked here.
		/// </summary>
		public RectTransform ShowPointer(RectTransform origin, Vector3 offset, float rotation)
		{
			if (!popupShown && !overlayShown)
			{
				Debug.LogError("TutorialModel pointer overlay inactive");
				return null;
			}

			RectTransform pointer = Instantiate(m_tutorialPointer);

			pointer.SetParent(origin.transform);
			pointer.localPosition = offset;
			pointer.eulerAngles = new Vector3(0, 0, rotation);
			pointer.localScale = Vector3.one;

			return pointer;
		}

		/// <summary>
		/// Needs the overlays showing and an actor set through UpdateActor. It marks the target
		/// cell on that actor and returns the actor.
		/// </summary>
		public TutorialActor ShowTarget(Int2 targetPosition)
		{
			if (!overlayShown)
			{
				Debug.LogError("TutorialModel pointer overlay inactive");
				return null;
			}

			if (m_currentActor == null)
			{
				Debug.LogError("TutorialModel target actor missing");
				return null;
			}

			m_currentActor.SetTutorialTarget(targetPosition);

			return m_currentActor;
		}

		private void OnTutorialNext()
		{
			if (!initialized)
			{
				Debug.LogError("TutorialModel not initialized");
				return;
			}

			if (!popupShown)
			{
				Debug.LogError("TutorialModel popup already inactive");
				return;
			}

			// The popup is hidden and the overlays restored before notifying the step. A step that
			// ends on hide can then show the next popup without failing the already-shown check in
			// ShowTutorial.
			DisableTutorialPopup();
			EnableTutorialSkip();

			if (m_tutorial != null && m_tutorial.initialized)
			{
				m_tutorial.TutorialHidden(this);
			}
			else
			{
				Debug.LogError("TutorialModel hidden before started");
			}
		}

		private void OnTutorialSkip()
		{
			StopTutorial();
		}

		private void OnTutorialDisable()
		{
			// Sets the global tutorial-disable flag before stopping; TutorialSave.ClearSaveFile
			// sets it back to false.
			InterfaceStack.SetTutorialDisable(true);

			StopTutorial();
		}

		private void InputReceived(InputBase input)
		{
			if (m_tutorial != null)
			{
				m_tutorial.InputReceived(this, input);
			}
		}

		private void EnableTutorialPopup(string text, TutorialSkipData skipData)
		{
			// Skip data with no edge set falls back to the inspector default.
			if (skipData.valid)
			{
				m_skipData = skipData;
			}
			else
			{
				Debug.LogWarning("TutorialPopup using skip default: "+text);
				m_skipData = m_defaultSkip;
			}

			m_tutorialPopup.Show(text);
		}

		private void DisableTutorialPopup()
		{
			m_tutorialPopup.Hide();
		}

		private void EnableTutorialSkip()
		{
			if (initialized)
			{
				m_skipTop.isActive = m_skipData.skipTop;
				m_skipLeft.isActive = m_skipData.skipLeft;
				m_skipRight.isActive = m_skipData.skipRight;
				m_skipBottom.isActive = m_skipData.skipBottom;
			}
		}

		private void DisableTutorialSkip()
		{
			if (initialized)
			{
				m_skipTop.isActive = false;
				m_skipLeft.isActive = false;
				m_skipRight.isActive = false;
				m_skipBottom.isActive = false;
			}
		}
	}
}
