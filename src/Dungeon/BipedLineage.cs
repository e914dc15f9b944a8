/*
 * Serialized record of one lineage's body sprites, filled by Unity serialization from its private
 * fields and read through getters. It holds no logic: choosing hair by sex, hand by side and pose,
 * or which tail parts to draw is left to whoever reads it.
 */
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Sprite set of a lineage's body: head, hair by sex, both hands in hold and attack
    /// pose, and the three tail parts.
    /// </summary>
    [System.Serializable]
    public class BipedLineage
    {
        [SerializeField]
        private Sprite m_head;
        [SerializeField]
        private Sprite m_hairMale;
        [SerializeField]
        private Sprite m_hairFemale;
        [SerializeField]
        private Sprite m_handHoldLeft;
        [SerializeField]
        private Sprite m_handHoldRight;
        [SerializeField]
        private Sprite m_handAttackLeft;
        [SerializeField]
        private Sprite m_handAttackRight;
        [SerializeField]
        private Sprite m_tailA;
        [SerializeField]
        private Sprite m_tailB;
        [SerializeField]
        private Sprite m_tailC;

        /// <summary>
        /// The getters are read-only, so these sprites can be changed from code only by replacing
        /// the serialized data, never through this class.
        /// </summary>
        public Sprite head { get { return m_head; } }
        public Sprite hairMale { get { return m_hairMale; } }
        public Sprite hairFemale { get { return m_hairFemale; } }
        public Sprite handHoldLeft { get { return m_handHoldLeft; } }
        public Sprite handHoldRight { get { return m_handHoldRight; } }
        public Sprite handAttackLeft { get { return m_handAttackLeft; } }
        public Sprite handAttackRight { get { return m_handAttackRight; } }
        public Sprite tailA { get { return m_tailA; } }
        public Sprite tailB { get { return m_tailB; } }
        public Sprite tailC { get { return m_tailC; } }
    }
}
