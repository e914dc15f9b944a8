/*
 * Asset that only holds a key's PlunderData and is read by Key's factory from the Specials folder.
 */
using UnityEngine;

namespace Dungeon
{
    public class KeyData : ScriptableObject
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Specials";

		#pragma warning disable 0649

        [SerializeField]
        private PlunderData m_plunder;

		#pragma warning restore 0649

        public PlunderData plunder { get { return m_plunder; } }
    }
}
