using UnityEngine;

namespace Dungeon
{
	/// <summary>
	/// Sprite-based monster model of parts. Its parts take a SpriteSkin's sprites in order; Validate
	/// reports the first missing part, the other calls dereference them without checks.
	/// </summary>
	public abstract class SpriteModel : AnimationModel
	{
        [SerializeField][Header("Sprites")]
        private SpriteRenderer[] m_parts;

        public override bool Validate()
        {
            for (int i = 0; i < m_parts.Length; i++)
            {
                if (m_parts[i] == null)
                {
                    Debug.LogWarning(GetType().Name + " " + name + " part " + i + " empty");
                    return false;
                }
            }
            return base.Validate();
        }

        public override void Blackout()
        {
            foreach (SpriteRenderer part in m_parts)
            {
                part.color = Color.black;
            }
        }

        public void SetLayer(string layer)
        {
            foreach (SpriteRenderer part in m_parts)
            {
                part.sortingLayerName = layer;
            }
        }

        /// <summary>
        /// Sprites go to parts by index; parts beyond the skin's sprites keep theirs.
        /// </summary>
        public void SetSkin(SpriteSkin skin)
        {
            if (skin == null)
            {
                Debug.LogError(GetType().Name + " skin null");
            }
            else
            {
                for (int i = 0; i < m_parts.Length && i < skin.parts.Length; i++)
                {
                    m_parts[i].sprite = skin.parts[i];
                }
            }
        }
	}
}
