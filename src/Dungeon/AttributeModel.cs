/*
 * Shows a Player's name, lineage and vocation, level and experience in four text fields;
 * Initialize stores the player and must run before Refresh, which rereads all four values on each
 * call.
 */
using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    public class AttributeModel : MonoBehaviour
    {
        [SerializeField] private Text m_name;
        [SerializeField] private Text m_vocation;
        [SerializeField] private Text m_level;
        [SerializeField] private Text m_experience;

        private Player m_player;

        public void Initialize(Player player)
        {
            m_player = player;
            Refresh();
        }

        public void Refresh()
        {
            m_name.text = m_player.displayName;
            m_vocation.text = ": " + m_player.lineageData.characteristic.display + " " + m_player.vocationData.characteristic.display;
            m_level.text = "Level: " + m_player.level;
            // "N0" adds group separators and drops decimals, so 12345 becomes "12,345" in an
            // English culture.
            m_experience.text = "Experience: " + m_player.experience.ToString("N0");
        }
    }
}
