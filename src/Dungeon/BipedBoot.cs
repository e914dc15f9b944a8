using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Sprite set for boots, one a leg.
    /// </summary>
    [System.Serializable]
    public class BipedBoot
    {
        [SerializeField]
        private Sprite m_legLeft;
        [SerializeField]
        private Sprite m_legRight;

        public Sprite legLeft { get { return m_legLeft; } }
        public Sprite legRight { get { return m_legRight; } }
    }
}
