/*
 * Draws one dungeon button with up to three stars, its level range, and an open or closed sprite
 * with a matching tint. A click passes the stored needLevel and data to the select handler whether
 * or not the dungeon is open, so the handler acts on the code.
 */
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class DungeonView : MonoBehaviour
    {
        [SerializeField] private Image m_dungeon;
        [SerializeField] private Image m_star1;
        [SerializeField] private Image m_star2;
        [SerializeField] private Image m_star3;
        [SerializeField] private Text m_levels;
        [SerializeField] private InputButton m_input;
        
        private int m_needLevel = -1;
        private DungeonData m_selectData = null;
        private DungeonModel.SelectHandler m_selectHandler = null;

        public void Initialize(int needLevel, int stars, DungeonData selectData, DungeonModel.SelectHandler selectHandler)
        {
            m_needLevel = needLevel;
            m_selectData = selectData;
            m_selectHandler = selectHandler;
            // Update stars
            if (stars > 0)
            {
                m_star1.sprite = (stars > 0) ? Master.instance.mapStarOnSprite : Master.instance.mapStarOffSprite;
                m_star1.enabled = true;
                m_star2.sprite = (stars > 1) ? Master.instance.mapStarOnSprite : Master.instance.mapStarOffSprite;
                m_star2.enabled = true;
                m_star3.sprite = (stars > 2) ? Master.instance.mapStarOnSprite : Master.instance.mapStarOffSprite;
                m_star3.enabled = true;
            }
            else
            {
                m_star1.enabled = false;
                m_star2.enabled = false;
                m_star3.enabled = false;
            }
            // Update level
            m_levels.text = selectData.levelMin + "-" + selectData.levelMax;
            // Update background and color
            ColorBlock colors = m_input.uiButton.colors;
            if (needLevel < 0)
            {
                m_dungeon.sprite = Master.instance.GetDungeonOpenSprite(selectData.levelMin);
                colors.normalColor = Color.white;
                colors.highlightedColor = Color.white;
            }
            else
            {
                m_dungeon.sprite = Master.instance.GetDungeonClosedSprite(selectData.levelMin);
                // Closed dungeons take the disabled colour for normal and highlighted, but the
                // button is not disabled, so OnButton still reports the click.
                colors.normalColor = colors.disabledColor;
                colors.highlightedColor = colors.disabledColor;
            }
            m_input.uiButton.colors = colors;
        }

        public void OnButton()
        {
            if (m_dungeon == null)
            {
                Debug.LogError("DungeonView data missing");
            }
            else if (m_selectHandler == null)
            {
                Debug.LogError("DungeonView has no delegate");
            }
            else
            {
                m_selectHandler(m_needLevel, m_selectData);
            }
        }
    }
}
