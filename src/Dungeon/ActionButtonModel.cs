/*
 * A UI action button that turns pointer enter, exit, down and up events into a latched pressed
 * flag, which its owner polls through GetAndResetPressed, with optional auto-repeat while the
 * button is held. SetIcon installs the icon and aspect sprites and the two materials, and resets
 * the active state. Refresh then picks the material for the active state, sets colours and text,
 * and recolours the backing. Each pointer handler updates m_in or m_down and calls UpdateState,
 * which latches or clears the press and recolours. The backing alpha is one of three serialized
 * values, chosen by active state and by whether the pointer is both inside and down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using QuareVia;

namespace Dungeon
{
    public class ActionButtonModel : MonoBehaviour
    {
        [SerializeField] private InputPointer m_pointer;
        [SerializeField] private Image m_backing;
        [SerializeField] private float m_activeAlpha;
        [SerializeField] private float m_inactiveAlpha;
        [SerializeField] private float m_pressAlpha;
        [SerializeField] private Image m_icon;
        [SerializeField] private Image m_aspect;
        [SerializeField] private Text m_text;

        /// <summary>
        /// Seconds between auto-repeated presses while held; zero or less turns auto-repeat off in
        /// Update.
        /// </summary>
        [SerializeField] private float m_repeat;
        /// <summary>
        /// When true, a latched press survives the pointer leaving or lifting until
        /// GetAndResetPressed or ButtonReset clears it; when false, UpdateState clears it as soon
        /// as the pointer is no longer both inside and down.
        /// </summary>
        [SerializeField] private bool m_cachePress;
        
        private BoolActive m_active = BoolActive.INACTIVE;
        private Material m_activeMaterial = null;
        private Material m_inactiveMaterial = null;
        private Color m_backColor;
        private bool m_in = false;
        private bool m_down = false;
        private bool m_pressed = false;
        private float m_repeatTime = 0f;

        public bool within { get { return m_in; } }
        public bool down { get { return m_down; } }
        public bool pressed { get { return m_pressed; } }

        public void SetIcon(Sprite icon, Material activeMaterial, Material inactiveMaterial, Sprite aspect, float fill)
        {
            // Forced back to inactive so a later Refresh with ACTIVE counts as a change and swaps
            // in the active material; until then the icon uses the inactive material.
            m_active = BoolActive.INACTIVE;
            m_activeMaterial = activeMaterial;
            m_inactiveMaterial = inactiveMaterial;
            if (icon != null)
            {
                m_icon.sprite = icon;
                m_icon.material = m_inactiveMaterial;
                // Fill is clamped into 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
                m_icon.fillAmount = Mathf.Clamp(fill, 0f, 1f);
                m_icon.enabled = true;
            }
            else
            {
                m_icon.enabled = false;
            }
            if (aspect != null)
            {
                m_aspect.sprite = aspect;
                m_aspect.enabled = true;
            }
            else
            {
                m_aspect.enabled = false;
            }
        }

        public void Refresh(BoolActive active, Color backColor, Color iconColor, string text)
        {
            // The material is swapped only on a real state change, not on every refresh.
            if (m_active != active)
            {
                m_active = active;
                m_icon.material = (m_active == BoolActive.ACTIVE) ? m_activeMaterial : m_inactiveMaterial;
            }
            m_backColor = backColor;
            m_icon.color = iconColor;
            if (!string.IsNullOrEmpty(text))
            {
                m_text.text = text;
                m_text.enabled = true;
            }
            else
            {
                m_text.enabled = false;
            }
            UpdateColor();
        }

        public bool GetAndResetPressed()
        {
            if (m_pressed)
            {
                m_pressed = false;
                // Consuming a press pushes the next auto-repeat a full interval out: consumed at
                // time 10 with m_repeat 0.25, the next repeat can fire no earlier than 10.25.
                m_repeatTime = Time.time + m_repeat;
                return true;
            }
            else
            {
                return false;
            }
        }

        public void ButtonEnter(BaseEventData data)
        {
            m_in = true;
            UpdateState();
        }

        public void ButtonDown(BaseEventData data)
        {
            m_down = true;
            UpdateState();
        }

        public void ButtonUp(BaseEventData data)
        {
            m_down = false;
            UpdateState();
        }

        public void ButtonExit(BaseEventData data)
        {
            m_in = false;
            UpdateState();
        }

        public void ButtonReset()
        {
            // Clears all pointer state; UpdateState then sees the pointer neither inside nor down,
            // so no press is latched and the backing gets its unpressed alpha.
            m_in = m_down = m_pressed = false;
            m_repeatTime = Time.time;
            UpdateState();
        }

        void Update()
        {
            // Auto-repeat needs a positive interval and the pointer both inside and held; each
            // time the scheduled time passes, a new press is latched and the next one is
            // scheduled.
            if (m_repeat > 0f && m_in && m_down && Time.time >= m_repeatTime)
            {
                m_pressed = true;
                m_repeatTime = Time.time + m_repeat;
            }
        }

        private void UpdateState()
        {
            // Pressing while inside latches a press at once, and so does re-entering while still
            // held.
            if (m_in && m_down)
            {
                m_pressed = true;
                m_repeatTime = Time.time + m_repeat;
            }
            else if (!m_cachePress)
            {
                m_pressed = false;
            }
            UpdateColor();
        }

        private void UpdateColor()
        {
            Color color = m_backColor;
            if (m_active == BoolActive.ACTIVE)
            {
                // The pressed alpha applies only to an active button whose pointer is inside and
                // down; an inactive button always uses the inactive alpha.
                color.a = (m_in && m_down) ? m_pressAlpha : m_activeAlpha;
            }
            else
            {
                color.a = m_inactiveAlpha;
            }
            m_backing.color = color;
        }
    }
}
