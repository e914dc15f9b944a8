using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Sprite for a helmet; showHair says whether the hair shows under it.
    /// </summary>
    [System.Serializable]
    public class BipedHelmet
    {
        [SerializeField]
        private Sprite m_helmet;
        [SerializeField]
        private bool m_showHair;

        public Sprite helmet { get { return m_helmet; } }
        public bool showHair { get { return m_showHair; } }
    }
}
