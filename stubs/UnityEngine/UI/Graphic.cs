// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic and IMaterialModifier: a UI element's colour and material, kept; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_color = Color.white;
        [SerializeField] private Material m_material;

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public Material material
        {
            get { return m_material; }
            set { m_material = value; }
        }

        /// <summary>
        /// The object's transform, made a RectTransform on first use if it is not one yet (a UI
        /// element always has one in Unity).
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                RectTransform rectTransform = transform as RectTransform;
                return rectTransform != null ? rectTransform : gameObject.AddComponent<RectTransform>();
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
