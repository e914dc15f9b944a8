/*
 * Builds the level-up popup. Initialize asks the player's vocation data for the level text and any
 * newly gained skill (name, icon and slot kind). It then fills the heading, the skill row and a
 * single "View Skills" button. The button is wired to SkillHandler only when a skill was gained,
 * and SkillHandler opens the weak or strong skills tutorial according to the stored slot kind.
 */
namespace Dungeon
{
    using QuareVia;
    using UnityEngine;
    using UnityEngine.UI;

    public class LevelUpModel : PopupOneModel
    {
        [Header("UI")]
        [SerializeField]
        Text m_skillName;

        [SerializeField]
        Image m_skillIcon;

        [SerializeField]
        Text m_maxLevel;

        SlotData.Kind m_skillSlot;

        public void Initialize(Player player)
        {
            string skillName;
            Sprite skillIcon;
            // The skill slot goes straight into m_skillSlot so that SkillHandler can read it
            // later, when the button is pressed.
            string text = player.vocationData.GetLevelAdjustments(player.level, out skillName, out skillIcon, out m_skillSlot);
            InitializeHeading("Level " + player.level, null, Close.YES);

            // A new skill counts only if both the name and the icon came back. Otherwise the row
            // says "No New Skill" and the button gets no handler.
            if (skillName != null && skillIcon != null)
            {
                m_skillName.text = skillName;
                m_skillIcon.sprite = skillIcon;
                m_skillIcon.enabled = true;

                InitializeOne(text, SkillHandler, Color.green, "View Skills", Close.YES);
            }
            else
            {
                m_skillName.text = "No New Skill";
                m_skillIcon.enabled = false;

                InitializeOne(text, null, Color.green, "View Skills", Close.NO);
            }

            // The max-level label appears only once the level reaches PLAYER_LEVEL_MAX.
            m_maxLevel.enabled = (player.level >= Player.PLAYER_LEVEL_MAX);
        }

        public void SkillHandler()
        {
            if (m_skillSlot == SlotData.Kind.SKILL_WEAK)
            {
                TutorialDataModel.StartTutorial("ShowWeakSkills");
            }
            else if (m_skillSlot == SlotData.Kind.SKILL_STRONG)
            {
                TutorialDataModel.StartTutorial("ShowStrongSkills");
            }
            else
            {
                // Any slot kind other than weak or strong skill only logs an error and opens no
                // tutorial.
                Debug.LogError("Level up skill slot is invalid: " + m_skillSlot);
            }
        }
    }
}
