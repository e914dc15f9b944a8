/*
 * Asset holding a shielding's base trait tunings, which baseTraits exposes only as a sequence to
 * enumerate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class ShieldingData : ScriptableObject
    {
        public const string RESOURCE_FOLDER = "Dungeon/Plunders/Shieldings";

		#pragma warning disable 0649

        [SerializeField, Header("Tuning")]
        private List<TraitTune> m_baseTunes;

		#pragma warning restore 0649

        public IEnumerable<TraitTune> baseTraits { get { return m_baseTunes; } }
    }
}
