/*
 * Works out whether one dungeon entry opens, redirects or shows a level message, and hands that
 * code, its star count and its data to its DungeonView.
 */
using UnityEngine;

namespace Dungeon
{
    public class DungeonModel : MonoBehaviour
    {
        public delegate void SelectHandler(int needLevel, DungeonData data);

        [SerializeField] private DungeonView m_view;
        [SerializeField] private DungeonData m_dungeon;

        public string dungeonLocation { get { return m_dungeon.name; } }
        public int dungeonLevel { get { return m_dungeon.levelMin; } }

        /// <summary>
        /// zeroStars is shared by ref across calls. Before the academy is complete, the first
        /// dungeon without stars still opens, and every zero-star dungeon initialized after it, in
        /// call order, gets code 0. After completion, a dungeon whose minimum level is above the
        /// player's gets that level, e.g. player level 3 and levelMin 5 give 5.
        /// </summary>
        public void Initialize(int level, bool academyComplete, SelectHandler selectHandler, ref bool zeroStars)
        {
            int stars = Master.instance.GetDungeonStars(m_dungeon.name);
            int needLevel = -1; // -1 opens, 0 redirects to academy, >0 message
            if (!academyComplete)
            {
                if (stars < 1)
                {
                    if (zeroStars)
                    {
                        needLevel = 0;
                    }
                }
                zeroStars = zeroStars || stars < 1;
            }
            else if (level < m_dungeon.levelMin)
            {
                needLevel = m_dungeon.levelMin;
            }
            m_view.Initialize(needLevel, stars, m_dungeon, selectHandler);
        }
    }
}
