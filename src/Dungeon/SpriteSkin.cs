using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Sprite set for a SpriteModel, one sprite a part in the model's part order.
    /// </summary>
    [System.Serializable]
    public class SpriteSkin
    {
        [SerializeField]
        private Sprite[] m_parts;

        public Sprite[] parts { get { return m_parts; } }
    }
}
