/*
 * Builds a rich-text description of a slot by appending lines to one string, which callers read
 * through text and place in a UI Text. A constructor usually writes the yellow title paragraph and
 * sometimes a Value line. Callers then add sections by calling the Set methods in display order,
 * since every call only appends. Public Set methods forward to private depth-aware helpers, where
 * each depth level is two spaces of indent and a label-value line sits one level below its section
 * header. Trait, resistance and ongoing sections are left out when they would have no lines.
 */
namespace Dungeon
{
    using QuareVia;
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// Class used to build slot detail text.
    /// The final resulting string is passed onto SlotDetailModel for display.
    /// </summary>
    public class SlotDetail
    {
        //
        // Display Details
        //
        private string m_text = string.Empty;

        //
        // Access Property
        //
        public string text
        {
            // Holds everything appended so far, and nothing clears it, so one instance builds one
            // description.
            get { return m_text; }
        }

        //
        // Constructor
        //
        public SlotDetail()
        {
        }

        /// <summary>
        /// Starts a detail that has only a yellow title; a null or empty name writes nothing,
        /// because SetParagraph skips it.
        /// </summary>
        public SlotDetail(string name)
        {
            SetParagraph(name, Color.yellow);
        }

        /// <summary>
        /// Writes the title and a Value line formatted with group separators (12500 shows as 12,500
        /// in a comma-grouping culture), then a blank spacer line. A null plunder leaves the text
        /// empty.
        /// </summary>
        public SlotDetail(PlunderData plunder, int cost)
        {
            if (plunder != null)
            {
                SetParagraph(plunder.GetDisplayName(null), Color.yellow);
                SetText(0, "Value", string.Format("{0:n0}", cost));
                SetSection(string.Empty);
            }
        }

        /// <summary>
        /// Works like the cost constructor, but the name and value both come from the plunder
        /// adjusted by boost. The boost description is added in white even when plunder is null.
        /// </summary>
        public SlotDetail(PlunderData plunder, BoostData boost)
        {
            if (plunder != null)
            {
                SetParagraph(plunder.GetDisplayName(boost), Color.yellow);
                SetText(0, "Value", string.Format("{0:n0}", plunder.GetBoostCost(boost)));
                SetSection(string.Empty);
            }

            if (boost != null)
            {
                SetParagraph(boost.description, Color.white);
            }
        }

        /// <summary>
        /// Skill layout: title, then a Skill section whose Act On and Auto lines both depend on
        /// self, then either Power Level or Need Level and an optional cool down. The description
        /// paragraph is written whether or not plunder is null.
        /// </summary>
        public SlotDetail(PlunderData plunder, int level, int skillLevel, int coolDown, bool self, string description)
        {
            if(plunder != null)
            {
                SetParagraph(plunder.GetDisplayName(null), Color.yellow);
                SetSection(0, "Skill");
                SetItem( 0, "Act On", self ? "Self" : "Target");
                SetItem( 0, "Auto", self ? "Disabled" : "Available");

                // For example, level 5 with skillLevel 7 shows Need Level: 7, and level 7 or above
                // shows Power Level: 7.
                if (level >= skillLevel)
                {
                    SetItem( 0, "Power Level", skillLevel.ToString());
                }
                else
                {
                    SetItem( 0, "Need Level", skillLevel.ToString());
                }

                // A cool down of zero or less is left out.
                if (coolDown > 0)
                {
                    SetItem(0, "Cool Down", coolDown.ToString());
                }

                SetSection(string.Empty);
            }

            SetParagraph(description, Color.white);
        }

        //
        // Healing Item
        //
        public void SetHeal(int uses, int useCost)
        {
            // Value is the total over all uses, e.g. 3 uses at 40 each shows 120.
            SetText(0, "Value", string.Format("{0:n0}", uses * useCost));
            SetSection(string.Empty);

            SetSection( 0, "Heal");
            // Uses reads as uses of uses, so the item shows as full, e.g. 3 of 3.
            SetRemaining( 0, "Uses", uses, uses);
            SetItem( 0, "Max Uses", Potion.USES_MAX.ToString());
        }

        //
        //  Gadget
        //
        public void SetGadget(GadgetData gadget, IEnumerable<TraitTune> extraTraits = null, int condition = 100)
        {
            if(gadget == null)
            {
                return;
            }

            //
            // Durability
            //
            if (gadget.durability > 0)
            {
                // Condition appears only for gadgets with durability; with the default argument it
                // reads 100%.
                SetText(0, "Condition", condition + "%");
            }

            //
            // Bonus Traits
            //
            SetTraits(0, "Base", gadget.GetBaseTraits(extraTraits));

            // Boost traits get their own section after the base traits; SetTraits writes that
            // header only if at least one trait exists.
            if (gadget.boost != null)
            {
                SetTraits(0, "Boost", gadget.boost.baseTraits);
            }
        }

        //
        // Attack
        //
        public void SetAttack(AssaultData assault, BoostData boost, CoolDown cool = CoolDown.SHOW, int uses = 0, int baseUses = 0)
        {
            // With no base uses there is nothing to show unless both assault and boost exist. When
            // baseUses is positive, the Attack section is written even if either is null.
            if (baseUses < 1)
            {
                if (assault == null || boost == null)
                {
                    return;
                }
            }

            SetSection(0, "Attack");

            // Uses
            if (baseUses > 0)
            {
                // A partly used slot, e.g. 2 left of 5, shows Uses: 2 of 5; at or above the base
                // count it shows only the base number.
                if (uses < baseUses)
                {
                    SetRemaining(0, "Uses", uses, baseUses);
                }
                else
                {
                    SetItem(0, "Uses", baseUses.ToString());
                }
            }

            if (assault != null)
            {
                // Cooldown
                if (cool == CoolDown.SHOW && assault.baseCoolDown > 0)
                {
                    // Cool down is hidden when the caller passes CoolDown.HIDE or the assault has
                    // no base cool down.
                    SetItem(0, "Cool Down", assault.baseCoolDown.ToString());
                }

                if (boost != null)
                {
                    // Accuracy
                    SetBonus(0, "Chance", boost.bonus);

                    // Trait
                    TraitInfo trait = TraitInfo.GetInfo(assault.attack);
                    SetBonus(0, trait.label, boost.bonus);
                }
            }
        }

        public void SetDamage(AssaultDamage damage, Attributes attributes, BoostData boost)
        {
            if(damage == null)
            {
                return;
            }

            // The two trailing arguments are passed as null; the result supplies the normal,
            // critical and critical-boost ranges read below.
            AssaultDamageData data = damage.CalculateDamage(attributes, boost, null, null);

            // A maximum below 1 means the attack deals no direct damage, so only its ongoing
            // aspect is listed under Attack. SetOngoing writes nothing if that aspect is not
            // ongoing.
            if(data.normalMax < 1)
            {
                SetOngoing( 0, "Attack", damage.aspect);
                return;
            }

            // damage
            SetSection( 0, "Damage");
            SetRange( 0, damage.aspect.label, data.normalMin, data.normalMax);
            // Ongoing is written at depth 1 so it nests under the Damage lines.
            SetOngoing( 1, "Ongoing", damage.aspect);

            // critical
            SetSection( 0, "Critical");

            // The critical line is a range when critical varies, a single number when it is fixed
            // but differs from the normal maximum, and otherwise the word max. E.g. normal 3-8
            // with critical 8-8 shows max, while critical 12-12 shows 12.
            if(data.criticalMin != data.criticalMax)
            {
                SetRange( 0, damage.aspect.label, data.criticalMin, data.criticalMax);
            }
            else if(data.criticalMax != data.normalMax)
            {
                SetItem(0, damage.aspect.label, data.criticalMax.ToString());
            }
            else
            {
                SetItem(0, damage.aspect.label, "max");
            }

            if(boost != null && boost.criticalAssault != null)
            {
                // A boost with its own critical assault adds that aspect's boost range and its
                // ongoing effect under the Critical section.
                SetRange( 0, boost.criticalAssault.damage.aspect.label, data.criticalBoost.boostMin, data.criticalBoost.boostMax);
                SetOngoing( 1, "Ongoing", boost.criticalAssault.damage.aspect);
            }
        }

        //
        // Skill
        //
        public void SetSkill( AssaultSkill skill)
        {
            if(skill == null)
            {
                return;
            }

            // The Attack section appears only if at least one of its three lines will be written.
            if(skill.attackTune != 0 || skill.damageMultiply > 1 || skill.attackAspect != null)
            {
                SetSection( 0, "Attack");

                if(skill.attackTune != 0)
                {
                    SetBonus( 0, "Chance", skill.attackTune);
                }

                if(skill.damageMultiply > 1)
                {
                    // A multiplier of 2 shows as 2x; 1 or less is omitted.
                    SetItem( 0, "Damage", skill.damageMultiply + "x");
                }

                if(skill.attackAspect != null)
                {
                    SetOngoing( 1, "Ongoing", skill.attackAspect);
                }
            }

            // defense
            SetOngoing( 0, "Defense", skill.defenseAspect);
        }

        //
        // Resistances
        //
        public void SetResistance(BoostData boost)
        {
            if (boost != null)
            {
                SetResistance(0, boost.baseResists);
            }
        }

        public void SetResistance(MonsterData monster)
        {
            if (monster != null)
            {
                SetResistance(0, monster.resists);
            }
        }

        //
        // Set lines by section
        //
        public void SetOngoing(string section, AspectInfo aspect)
        {
            SetOngoing(0, section, aspect);
        }

        public void SetTraits(string section, IEnumerable<TraitTune> tunes)
        {
            SetTraits(0, section, tunes);
        }

        public void SetSection(string text)
        {
            SetSection(0, text);
        }

        public void SetRemaining(string label, int current, int max)
        {
            SetRemaining(0, label, current, max);
        }

        public void SetItem(string label, string text)
        {
            // Public SetItem writes at depth 1 directly, which matches the private SetItem at
            // depth 0; the other public wrappers use depth 0.
            SetText(1, label, text);
        }

        public void SetItem(string label)
        {
            SetText(1, label);
        }

        public void SetText(string label, string text)
        {
            SetText(0, label, text);
        }

        public void SetText(string label)
        {
            SetText(0, label);
        }

        public void SetParagraph(string text, Color color)
        {
            // Null or empty text is skipped; otherwise the colored text is followed by a blank
            // line.
            if(!string.IsNullOrEmpty(text))
            {
                m_text += text.ColorText(color) + "\n\n";
            }
        }

        //
        // Private implementation
        //
        private void SetOngoing(int depth, string section, AspectInfo aspect)
        {
            // Nothing is written for a null aspect or one without an ongoing effect, so callers
            // may pass optional aspects straight in.
            if(aspect == null || aspect.isOngoing == false)
            {
                return;
            }

            AspectOngoingData data = aspect.ongoingData;

            // ongoing
            SetSection(depth, section);
            SetItem(depth, "Turns", data.duration.ToString());

            if (data.damage > 0)
            {
                // Per-tick damage is scaled by the hit point scale and shown with the tick count,
                // e.g. damage 2, scale 10 and 3 intervals read 20 x 3.
                int damage = data.damage * Master.instance.hitPointScale;
                SetItem(depth, aspect.label, damage + " x " + data.intervals);
            }

            // effect
            if (data.noMove || data.forceMove || data.noAssault)
            {
                // Effect flags nest one level deeper than the ongoing section, and the header
                // appears only if at least one flag is set.
                SetSection(depth + 1, "Effect");

                if (data.noMove)
                {
                    SetItem(depth + 1, "Immobile");
                }

                if(data.forceMove)
                {
                    SetItem(depth + 1, "Approach");
                }

                if (data.noAssault)
                {
                    SetItem(depth + 1, "Passive");
                }
            }

            // trait
            SetTraits(depth + 1, "Traits", data.tunes);

            // resistance
            SetResistance(depth + 1, data.resists);
        }

        private void SetTraits(int depth, string section, IEnumerable<TraitTune> tunes)
        {
            // The header is written just before the first entry, so an empty sequence adds
            // nothing.
            bool sectionWritten = false;
            int scale = Master.instance.hitPointScale;

            // tunes
            foreach (TraitTune t in tunes)
            {
                if (!sectionWritten)
                {
                    sectionWritten = true;
                    SetSection(depth, section);
                }

                TraitInfo trait = TraitInfo.GetInfo(t.trait);
                // Only traits marked scaledValue are multiplied, e.g. tune 3 with scale 10 shows
                // +30; other traits show the raw tune.
                int value = trait.scaledValue ? t.tune * scale : t.tune;
                SetBonus(depth, trait.label, value);
            }
        }

        private void SetResistance(int depth, IEnumerable<AspectTune> resists)
        {
            if(resists == null)
            {
                return;
            }

            // Positive tunes are listed first under Resistance and negative ones second under
            // Weakness; zero tunes appear in neither, and each header is written only when it has
            // an entry.
            int scale = Master.instance.hitPointScale;

            {
                bool sectionWritten = false;

                // increase resistance
                foreach (AspectTune r in resists)
                {
                    if (r.tune > 0)
                    {
                        if (!sectionWritten)
                        {
                            sectionWritten = true;
                            SetSection(depth, "Resistance");
                        }

                        AspectResist resist = AspectResist.GetResist(r.aspect);
                        int value = r.tune * scale;
                        SetItem(depth, resist.label, value.ToString());
                    }
                }
            }

            {
                bool sectionWritten = false;

                // increase weakness
                foreach (AspectTune r in resists)
                {
                    if (r.tune < 0)
                    {
                        if (!sectionWritten)
                        {
                            sectionWritten = true;
                            SetSection(depth, "Weakness");
                        }

                        AspectResist resist = AspectResist.GetResist(r.aspect);
                        // Weakness is shown as a positive amount, e.g. tune -2 with scale 10 shows
                        // 20.
                        int value = -(r.tune * scale);
                        SetItem(depth, resist.label, value.ToString());
                    }
                }
            }
        }

        private void SetSection(int depth, string text)
        {
            // With empty text this writes only the indent and an empty italic tag plus newline,
            // which is how SetSection(string.Empty) makes a spacer line.
            m_text += GetDepth(depth) + "<i>" + text + "</i>\n";
        }

        private void SetRange(int depth, string label, int min, int max)
        {
            SetItem( depth, label, min + "-" + max);
        }

        private void SetBonus(int depth, string label, int bonus)
        {
            // Positive bonuses get an explicit plus sign; zero and negatives use ToString, so 0
            // shows 0 and -4 shows -4.
            if(bonus > 0)
            {
                SetItem(depth, label, "+" + bonus);
            }
            else
            {
                SetItem(depth, label, bonus.ToString());
            }
        }

        private void SetRemaining(int depth, string label, int current, int max)
        {
            SetItem(depth, label, current + " of " + max);
        }

        private void SetItem(int depth, string label, string text)
        {
            // Items sit one indent level below a section written at the same depth.
            SetText(depth + 1, label, text);
        }

        private void SetItem(int depth, string label)
        {
            SetText(depth + 1, label);
        }

        private void SetText(int depth, string label, string text)
        {
            // Writes the label and a colon, then the value colored cyan by ColorText.
            m_text += GetDepth(depth) + label + ": " + text.ColorText(Color.cyan) + "\n";
        }

        private void SetText(int depth, string label)
        {
            m_text += GetDepth(depth) + label + "\n";
        }

        private string GetDepth(int depth)
        {
            // Two spaces per level, e.g. depth 2 gives four spaces.
            return new string(' ', depth * 2);
        }

        //
        // ENUM
        //
        public enum CoolDown
        {
            /// <summary>
            /// SHOW lets SetAttack print the assault's base cool down; HIDE suppresses it.
            /// </summary>
            SHOW = 0,
            HIDE = 1,
        }
    }
}
