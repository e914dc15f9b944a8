// Stand-in for UnityEngine.UI.Selectable, ColorBlock, Button and Toggle: a control's state and tint colours, kept, and its events; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        /// <summary>
        /// Unity's ColorBlock also holds pressed and selected colours, a colour multiplier and a
        /// fade duration; this stub keeps only these three.
        /// </summary>
        public Color normalColor;
        public Color highlightedColor;
        public Color disabledColor;
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_interactable = true;
        [SerializeField] private ColorBlock m_colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5f)
        };

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }

        public ColorBlock colors
        {
            get { return m_colors; }
            set { m_colors = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_onClick; }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_isOn;
        private ToggleEvent m_onValueChanged = new ToggleEvent();

        /// <summary>
        /// A change raises onValueChanged, as a touch does.
        /// </summary>
        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn != value)
                {
                    m_isOn = value;
                    m_onValueChanged.Invoke(value);
                }
            }
        }

        public ToggleEvent onValueChanged
        {
            get { return m_onValueChanged; }
        }
    }
}
