/*
 * CharacteristicData is an inspector-serialized bundle of a display string and three sprites;
 * CharacteristicModel shows one of them as a list row, and its overlay image serves as the
 * selection highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    [System.Serializable]
    public struct CharacteristicData
    {
        [SerializeField] private string m_display;
        [SerializeField] private Sprite m_icon;
        [SerializeField] private Sprite m_overlay;
        [SerializeField] private Sprite m_backing;

        public string display { get { return m_display; } }

        public Sprite icon { get { return m_icon; } }

        public Sprite overlay { get { return m_overlay; } }

        public Sprite backing { get { return m_backing; } }
    }

    public class CharacteristicModel : MonoBehaviour
    {
        [SerializeField] private Text m_labelText;
        [SerializeField] private Image m_iconImage;
        [SerializeField] private Image m_overlayImage;

        /// <summary>
        /// Copies the label, icon and overlay sprites, then applies the given active state; the
        /// backing sprite is not read here.
        /// </summary>
        public void Initialize(BoolActive active, CharacteristicData data)
        {
            m_labelText.text = data.display;
            m_iconImage.sprite = data.icon;
            m_overlayImage.sprite = data.overlay;
            Refresh(active);
        }

        public void Refresh(BoolActive active)
        {
            // The overlay is shown only for ACTIVE; CharacteristicListModel sets ACTIVE on the
            // selected row alone.
            m_overlayImage.enabled = (active == BoolActive.ACTIVE);
        }
    }
}
