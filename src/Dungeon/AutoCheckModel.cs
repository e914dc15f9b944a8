/*
 * Wraps an InputToggle that stands for one ready slot's auto setting, and forwards each user
 * change to a handler together with that slot index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class AutoCheckModel : MonoBehaviour
    {
        public delegate void ToggleHandler(int readySlot, bool toggle);

        [SerializeField] private QuareVia.InputToggle m_toggle;

        /// <summary>
        /// -1 means no slot; Initialize then forces the toggle off and non-interactive, whatever
        /// active state and value it was given.
        /// </summary>
        private int m_readySlot = -1;
        private ToggleHandler m_onToggle = null;
        /// <summary>
        /// Stays false until Initialize has run its first Refresh, so value-change callbacks that
        /// arrive before that are not forwarded.
        /// </summary>
        private bool m_initialized = false;

        public void Initialize(BoolActive active, int readySlot, bool isOn, ToggleHandler onToggle)
        {
            m_readySlot = readySlot;
            m_onToggle = onToggle;
            if (m_readySlot >= 0)
            {
                Refresh(active, isOn);
            }
            else
            {
                Refresh(BoolActive.INACTIVE, false);
            }
            m_initialized = true;
        }

        public void Refresh(BoolActive active, bool isOn)
        {
            m_toggle.SetToggle(isOn);
            // The toggle can be switched only while active; an inactive toggle still shows its
            // value.
            m_toggle.targetInteractable = active == BoolActive.ACTIVE;
        }

        public void OnValueChanged(bool value)
        {
            if (m_initialized)
            {
                if (m_onToggle != null)
                {
                    m_onToggle(m_readySlot, value);
                }
                else
                {
                    Debug.LogError("Auto toggle delegate missing: " + m_readySlot);
                }
            }
        }
    }
}
