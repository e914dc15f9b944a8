/*
 * Holds the serialized choices that make up one character's look (lineage, sex, helmet, armor,
 * boots and two weapons with their aspect animations) and exposes them read-only to
 * BipedModel.SetSkin, which applies them. BipedWeapon carries the four weapon sprites that
 * SetPrimaryWeapon puts on the right-side renderers and SetOffHandWeapon on the left.
 */
using UnityEngine;
using BipedArmor = SpriteTile.BipedArmor;

namespace Dungeon
{
	[System.Serializable]
    public class BipedSkin
    {
        [SerializeField]
        private BipedLineage m_lineage;
        [SerializeField]
        private BipedModel.Sex m_sex;
        [SerializeField]
        private BipedHelmet m_helmet;
        [SerializeField]
        private AspectAnimation m_helmetAnim;
        [SerializeField]
        private BipedArmor m_armor;
        [SerializeField]
        private AspectAnimation m_armorAnim;
        [SerializeField]
        private BipedBoot m_boot;
        [SerializeField]
        private AspectAnimation m_bootAnim;
        [SerializeField]
        private BipedWeapon m_weaponPrimary;
        /// <summary>
        /// Only its gadget's aspectData is read, and it becomes the primary trail's render data.
        /// </summary>
        [SerializeField]
        private PrimaryData m_weaponPrimaryData;
        [SerializeField]
        private BipedWeapon m_weaponSecondary;
        [SerializeField]
        private SecondaryData m_weaponSecondaryData;

        public BipedLineage lineage { get { return m_lineage; } }
        public BipedModel.Sex sex { get { return m_sex; } }

        public BipedHelmet helmet { get { return m_helmet; } }
        public AspectAnimation helmetAnim { get { return m_helmetAnim; } }

        public BipedArmor armor { get { return m_armor; } }
        public AspectAnimation armorAnim { get { return m_armorAnim; } }

        public BipedBoot boot { get { return m_boot; } }
        public AspectAnimation bootAnim { get { return m_bootAnim; } }

        public BipedWeapon weaponPrimary { get { return m_weaponPrimary; } }
        /// <summary>
        /// Reaches SetPrimaryWeapon as its aspect; with no primary data assigned it is
        /// default(AspectRenderData).
        /// </summary>
        public AspectRenderData weaponPrimaryTrail { get { return (m_weaponPrimaryData != null) ? m_weaponPrimaryData.gadget.aspectData : default(AspectRenderData); } }

        public BipedWeapon weaponSecondary { get { return m_weaponSecondary; } }
        /// <summary>
        /// Reaches SetOffHandWeapon as its aspect, with the same default when no secondary data is
        /// assigned.
        /// </summary>
        public AspectRenderData weaponSecondaryTrail { get { return (m_weaponSecondaryData != null) ? m_weaponSecondaryData.gadget.aspectData : default(AspectRenderData); } }
    }

    /// <summary>
    /// BipedModel copies each of these sprites into the weapon renderer of the matching name on one
    /// side of the rig.
    /// </summary>
    [System.Serializable]
    public class BipedWeapon
    {
        [SerializeField]
        private Sprite m_holdBelow;
        [SerializeField]
        private Sprite m_holdAbove;
        [SerializeField]
        private Sprite m_attackBelow;
        [SerializeField]
        private Sprite m_attackAbove;

        public Sprite holdBelow { get { return m_holdBelow; } }
        public Sprite holdAbove { get { return m_holdAbove; } }
        public Sprite attackBelow { get { return m_attackBelow; } }
        public Sprite attackAbove { get { return m_attackAbove; } }
    }
}
