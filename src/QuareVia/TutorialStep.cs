/*
 * One inspector-configured tutorial step. Initialize shows the text, switches InputBase into
 * tutorial mode, enables the listed inputs, arms an optional timer, creates on-screen pointers and
 * highlights a board position. Uninitialize reverses the mode switch, the highlight and the
 * pointers. EndAtTime, EndAtInput and EndAtPosition each report whether one kind of end condition
 * has been met. When ShowTutorial reports active skip data, the timer and pointers are deferred
 * until TutorialHidden runs. m_endTime and m_pointers carry state between these calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
    [Serializable]
    public class TutorialStep
    {
        public bool endOnHide
        {
            get { return m_endOnHide; }
        }

        /// <summary>
        /// Initialize UI automated tutorial step.
        /// </summary>
        /// <param name="model">
        /// The tutorial UI model.
        /// </param>
        public void Initialize(TutorialModel model)
        {
            // Show tutorial and enable any related inputs.
            bool hasSkip = model.ShowTutorial(
                    m_text.Replace("\\n", "\n"), m_activeSkips);
            // Tutorial mode is switched on before the listed inputs are enabled.
            // DeactivateTutorial in Uninitialize switches it off again.
            InputBase.ActivateTutorial();
            foreach (TutorialInput input in m_inputs)
            {
                if (input.enable)
                {
                    if (input.input == null)
                    {
                        // A missing input reference is logged and skipped, and the loop goes on
                        // with the remaining inputs.
                        Debug.LogError("Tutorial enable input missing");
                    }
                    else
                    {
                        InputBase.EnableTutorialInput(input.input);
                    }
                }
            }

            // Setup timed end condition.
            if (!hasSkip && (m_endOnSeconds > 0))
            {
                // The timer is set in UTC from the current time. For example, m_endOnSeconds of 5
                // gives an end time 5 seconds from now.
                m_endTime = DateTime.UtcNow.AddSeconds(m_endOnSeconds);
            }
            else
            {
                // DateTime.MinValue marks the timer as not armed. EndAtTime ignores it, and
                // TutorialHidden arms it later.
                m_endTime = DateTime.MinValue;
            }

            // Create UI on screen pointers.
            if (!hasSkip)
            {
                // With skip data active, no pointers are made here. TutorialHidden creates them
                // once m_pointers is empty.
                ShowPointers(model);
            }

            // Setup target highlight on game model.
            if ((m_target.gamePosition.x != 0) && (m_target.gamePosition.y != 0))
            {
                // A highlight is shown only when both coordinates are nonzero, so a position such
                // as (0, 3) counts as no target. The returned actor is kept so Uninitialize can
                // clear it.
                m_targetActor = model.ShowTarget(new Int2(
                        m_target.gamePosition.x, m_target.gamePosition.y));
            }
        }

        /// <summary>
        /// Uninitialize and clean up after UI automated tutorial step.
        /// </summary>
        public void Uninitialize()
        {
            // Cancel tutorial.
            InputBase.DeactivateTutorial();
            if (m_targetActor != null)
            {
                // The highlight is cleared by passing Int2.ZERO, the same zero value this class
                // treats as no target.
                m_targetActor.SetTutorialTarget(Int2.ZERO);
            }
            foreach (RectTransform pointer in m_pointers)
            {
                if (pointer != null)
                {
                    // Null checks skip pointers whose objects were already destroyed elsewhere.
                    UnityEngine.Object.DestroyImmediate(pointer.gameObject);
                }
            }
            // Emptying the list lets TutorialHidden's count check create pointers again on a later
            // call.
            m_pointers.Clear();
        }

        /// <summary>
        /// Check if end condition has been met.
        /// </summary>
        public bool EndAtTime()
        {
            // Check if end time passed.
            if ((m_endOnSeconds > 0) && (m_endTime != DateTime.MinValue) &&
                    (DateTime.UtcNow >= m_endTime))
            {
                // This is true only when a positive duration was configured, the timer was armed
                // and the current UTC time has reached the end time.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if end condition has been met.
        /// </summary>
        public bool EndAtInput(InputBase input)
        {
            // Check for input end condition.
            foreach (TutorialInput tut_input in m_inputs)
            {
                // Only inputs flagged endOnClick can end the step. The match is by reference to
                // the same InputBase object.
                if (tut_input.endOnClick)
                {
                    if (tut_input.input == null)
                    {
                        Debug.LogError("Tutorial end input missing");
                    }
                    else if (tut_input.input == input)
                    {
                        // End event detected
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check if end condition has been met.
        /// </summary>
        public bool EndAtPosition(Int2 position)
        {
            // Check for position event.
            if (m_target.endOnPosition && 
                    (m_target.gamePosition.x != 0) && 
                    (m_target.gamePosition.y != 0) &&
                    (m_target.gamePosition.x == position.x) && 
                    (m_target.gamePosition.y == position.y))
            {
                // This needs an exact match on a nonzero target position, and only when
                // endOnPosition is set.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callback to process tutorial hidden.
        /// </summary>
        public void TutorialHidden(TutorialModel model)
        {
            // Handle for unhide.
            if (m_pointers.Count < 1)
            {
                // Pointers are created only when none exist, so repeated calls do not duplicate
                // them.
                ShowPointers(model);
            }
            // The timer is armed only if it is not yet armed, so repeated hides do not push the
            // end time back.
            if ((m_endOnSeconds > 0) && (m_endTime == DateTime.MinValue))
            {
                m_endTime = DateTime.UtcNow.AddSeconds(m_endOnSeconds);
            }
        }

        #region Private Fields

        /// <summary>
        /// Serialized settings are edited in the inspector and are not changed at runtime by this
        /// class.
        /// </summary>
        [Header("Display")]
        [SerializeField, TextArea(2, 5)]
        private string m_text;
        [SerializeField]
        private bool m_endOnHide;
        [SerializeField]
        private TutorialSkipData m_activeSkips;
        [Header("Enabled")]
        [SerializeField]
        private List<TutorialInput> m_inputs;
        [Header("Target")]
        [SerializeField]
        private TutorialTarget m_target;
        [Header("Timed")]
        [SerializeField]
        private int m_endOnSeconds;
        /// <summary>
        /// Runtime state is set by Initialize or ShowPointers and is not serialized.
        /// </summary>
        private TutorialActor m_targetActor;
        /// <summary>
        /// Before Initialize this holds default(DateTime), which equals DateTime.MinValue and so
        /// reads as not armed.
        /// </summary>
        private DateTime m_endTime;
        /// <summary>
        /// This holds the pointer objects this step created and must destroy in Uninitialize.
        /// </summary>
        private List<RectTransform> m_pointers = new List<RectTransform>();

        #endregion
        #region Private Methods

        private void ShowPointers(TutorialModel model)
        {
            // Check for on screen inputs to highlight.
            foreach (TutorialInput input in m_inputs)
            {
                if (input.pointer.show)
                {
                    if (input.input == null)
                    {
                        Debug.LogError("Tutorial pointer input missing");
                    }
                    else
                    {
                        RectTransform tform =
                                InputBase.GetTutorialTransform(input.input);
                        // Inputs with no tutorial transform are skipped without a log.
                        if (tform != null)
                        {
                            m_pointers.Add(model.ShowPointer(tform,
                                    input.pointer.offset,
                                    input.pointer.rotation));
                        }
                    }
                }
            }

            // Check for generic UI element to point at.
            if (m_target.uiPointer.show)
            {
                // The generic UI element is pointed at directly, without going through InputBase.
                if (m_target.uiElement == null)
                {
                    Debug.LogError("Tutorial pointer element missing");
                }
                else
                {
                    m_pointers.Add(model.ShowPointer(m_target.uiElement,
                            m_target.uiPointer.offset,
                            m_target.uiPointer.rotation));
                }
            }
        }

        #endregion
    }
}
