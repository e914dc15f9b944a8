/*
 * Writes the player's stats to the HUD: health and experience bars with labels, potion uses, the
 * three treasure counts and the ongoing-effect slots. Initialize stores the player, colors the two
 * bars and calls Refresh. Refresh does nothing until Initialize has run. The bars show their fill
 * by scaling the image's x axis, not by using the Image fill settings.
 */
namespace Dungeon
{
    using QuareVia;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    public class HudModel : MonoBehaviour
    {
        [SerializeField]
        [Header("Experience")]
        Image m_experienceBar;

        [SerializeField]
        Text m_experienceText;

        [SerializeField]
        [Header("Hit Points")]
        Image m_heartBar;

        [SerializeField]
        Text m_heartText;

        [SerializeField]
        Text m_potionText;

        [SerializeField]
        [Header("Tresure")]
        Text m_silverText;

        [SerializeField]
        Text m_goldText;

        [SerializeField]
        Text m_rubyText;

        [SerializeField]
        [Header("Ongoing")]
        List<OngoingModel> m_ongoing;

        Player m_player;

        public void Initialize(Player player)
        {
            m_player = player;

            m_experienceBar.color = Color.yellow;

            var heartInfo = TraitInfo.GetInfo(TraitInfo.Kind.HEALTH);
            m_heartBar.color = heartInfo.color;

            Refresh();
        }

        public void Refresh()
        {
            if (m_player == null)
            {
                return;
            }

            // The bar width is current over maximum health. For example, 30/40 scales the bar to
            // 0.75 of its full width.
            float heartRatio = (float)m_player.hitPoints / (float)m_player.hitPointsMax;
            m_heartBar.rectTransform.localScale = new Vector3(heartRatio, 1f, 1f);
            m_heartText.text = m_player.hitPoints.ToString() + "/" + m_player.hitPointsMax;

            int endNextExp;
            // Gives the experience at which the current level starts, and through endNextExp the
            // experience needed for the next level. An endNextExp of zero or less means there is
            // no next level.
            int startExp = VocationData.GetExperienceFromLevel(m_player.level, out endNextExp);
            float expRatio;
            string expText = "Level " + m_player.level;
            if (endNextExp > 0)
            {
                // This is the progress within the current level only. For example, a start of 100,
                // an end of 200 and 150 experience give 0.5.
                expRatio = (float)(m_player.experience - startExp) / (float)(endNextExp - startExp);
            }
            else
            {
                expRatio = 0f;
                expText += " (MAX)";
            }
            m_experienceBar.rectTransform.localScale = new Vector3(expRatio, 1f, 1f);
            m_experienceText.text = expText;

            m_potionText.text = m_player.inventory.potion.uses.ToString();
            m_silverText.text = m_player.inventory.treasure.silver.ToString();
            m_goldText.text = m_player.inventory.treasure.gold.ToString();
            m_rubyText.text = m_player.inventory.treasure.ruby.ToString();

            AspectOngoing[] ongoing = m_player.ongoing;
            // Effects fill the slots in order, and leftover slots get null. Effects beyond the
            // number of slots are not shown.
            for (int i = 0; i < m_ongoing.Count; i++)
            {
                if (i < ongoing.Length)
                {
                    m_ongoing[i].Initialize(ongoing[i]);
                }
                else
                {
                    m_ongoing[i].Initialize(null);
                }
            }

            // Ongoing-effect tutorials are checked only while the player has at least one effect.
            if (ongoing.Length > 0)
            {
                GameScene.instance.CheckOngoingTutorials();
            }
        }
    }
}
