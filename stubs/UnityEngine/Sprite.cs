// Stand-in for UnityEngine.Sprite: a named art placeholder with its texture and pixel rect; nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
        [SerializeField] private Rect m_rect;
        [SerializeField] private Texture2D m_texture;

        /// <summary>
        /// Pixel rect in the texture; zero size unless the asset data or Create gives one.
        /// </summary>
        public Rect rect
        {
            get { return m_rect; }
        }

        public Texture2D texture
        {
            get { return m_texture; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.m_texture = texture;
            sprite.m_rect = rect;
            return sprite;
        }
    }
}
