namespace Dungeon
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Modal that binds the UI and the slot data together.
    /// </summary>
    [System.Serializable]
    public struct SlotValueModel
    {
        /// <summary>
        /// Serialized so each pair of widgets can be assigned in the inspector.
        /// </summary>
        [SerializeField]
        private Image m_icon;
        [SerializeField]
        private Text m_value;

        public Image icon { get { return m_icon; } }
        public Text value { get { return m_value; } }
    }
}
