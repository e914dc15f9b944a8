/*
 * Fills one UI Text with slot detail. The text can be given directly, produced by a slot object
 * for a level and attributes, or assembled here with SlotDetail for a monster folio entry. Each
 * Initialize overload replaces the whole text and writes an empty string when its input is null.
 */
namespace Dungeon
{
    using QuareVia;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Monobehaviour that handles slot detail display.
    /// Called by various menus.
    /// </summary>
    public class SlotDetailModel : MonoBehaviour
    {
        //
        // Serialized Settings
        //
        [SerializeField]
        [Header("Details")]
        private Text m_text;

        //
        // Public API
        //
        public void Initialize(string text)
        {
            m_text.text = !string.IsNullOrEmpty(text) ? text : string.Empty;
        }

        public void Initialize(int level, Attributes attributes, SlotInterface slotObj)
        {
			if(slotObj != null)
			{
                // The slot object builds its own detail text for the given level and attributes.
                m_text.text = slotObj.GetSlotDetail(level, attributes);
			}
			else
			{
                m_text.text = string.Empty;
			}
        }

        public void Initialize(MonsterInterface monster, MonsterFolioSave save)
        {
            if(monster != null)
            {
                var detail = new SlotDetail(monster.data.display);
                int experience = Master.instance.monsterList.GetExperience(monster.data.level);
                detail.SetText("Experience", experience.ToString());
                // Without a save record, victories and defeats both read 0.
                detail.SetText("Victories", (save != null ? save.allVictories : 0).ToString());
                detail.SetText("Defeats", (save != null ? save.allDefeats : 0).ToString());
                detail.SetSection(string.Empty);
                detail.SetResistance(monster.data);
                detail.SetSection(string.Empty);
                detail.SetParagraph(monster.description, Color.white);
                m_text.text = detail.text;
            }
            else
            {
                m_text.text = string.Empty;
            }
        }
    }
}
