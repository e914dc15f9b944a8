// Stand-in for UnityEngine.Texture2D: a grid of pixel colours kept in memory; nothing is uploaded or drawn.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        private int m_width;
        private int m_height;
        private Color[] m_pixels;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color[width * height];
        }

        public int width
        {
            get { return m_width; }
        }

        public int height
        {
            get { return m_height; }
        }

        public void SetPixel(int x, int y, Color color)
        {
            m_pixels[y * m_width + x] = color;
        }

        /// <summary>
        /// Nothing to upload.
        /// </summary>
        public void Apply()
        {
        }
    }
}
