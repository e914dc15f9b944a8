// Stand-in for UnityEngine.TextMesh: keeps its text and colour; the mesh is not built.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private Color m_color = Color.white;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }
    }
}
