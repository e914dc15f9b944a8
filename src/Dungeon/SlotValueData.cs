namespace Dungeon
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Value pair used by the UI for display the current slot info.
    /// </summary>
    public struct SlotValueData
    {
        private Sprite m_icon;
        private string m_text;

        /// <summary>
        /// One icon and text pair shown in a single value widget of an item slot.
        /// </summary>
        public SlotValueData(Sprite icon, string text)
        {
            m_icon = icon;
            m_text = text;
        }

        public Sprite icon { get { return m_icon; } }
        public string text { get { return m_text; } }
    }
}
