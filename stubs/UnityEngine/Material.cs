// Stand-in for UnityEngine.Material: keeps its named colours and keywords; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] private List<string> m_colorNames = new List<string>();
        [SerializeField] private List<Color> m_colorValues = new List<Color>();
        [SerializeField] private string[] m_shaderKeywords = new string[0];

        /// <summary>
        /// For asset placeholders and clones.
        /// </summary>
        private Material()
        {
        }

        public Material(Shader shader)
        {
        }

        public string[] shaderKeywords
        {
            get { return m_shaderKeywords; }
            set { m_shaderKeywords = value; }
        }

        public void SetColor(string name, Color value)
        {
            int index = m_colorNames.IndexOf(name);
            if (index < 0)
            {
                m_colorNames.Add(name);
                m_colorValues.Add(value);
            }
            else
            {
                m_colorValues[index] = value;
            }
        }
    }
}
