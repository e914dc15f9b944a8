// Stand-in for UnityEngine.UI.Slider and Scrollbar: keep their values within range; nothing is drawn.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_minValue = 0f;
        [SerializeField] private float m_maxValue = 1f;
        [SerializeField] private float m_value = 0f;

        /// <summary>
        /// Clamped to [minValue, maxValue].
        /// </summary>
        public float value
        {
            get { return m_value; }
            set { m_value = Mathf.Clamp(value, m_minValue, m_maxValue); }
        }

        public float minValue
        {
            get { return m_minValue; }
            set { m_minValue = value; this.value = m_value; }
        }

        public float maxValue
        {
            get { return m_maxValue; }
            set { m_maxValue = value; this.value = m_value; }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_value = 0f;

        /// <summary>
        /// Clamped to [0, 1].
        /// </summary>
        public float value
        {
            get { return m_value; }
            set { m_value = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}
