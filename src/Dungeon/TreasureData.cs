/*
 * Asset holding a treasure's plunder data and starting silver, gold and ruby amounts. Treasure
 * copies these amounts when it is created without a save.
 */
using UnityEngine;

namespace Dungeon
{
    //
    // Serializable Treasure data that can create instances
    //

    public class TreasureData : ScriptableObject
    {
        /// <summary>
        /// Treasure.SetupFactory passes this same path as a literal.
        /// </summary>
        public const string     RESOURCE_FOLDER = "Dungeon/Plunders/Treasures";

        [SerializeField] private PlunderData    m_plunder;

        [Header ("Amount")]
        [SerializeField] private int            m_silver;
        [SerializeField] private int            m_gold;
        [SerializeField] private int            m_ruby;

        public PlunderData plunder => m_plunder;

        public int silver => m_silver;
        public int gold => m_gold;
        public int ruby => m_ruby;
    }
}
