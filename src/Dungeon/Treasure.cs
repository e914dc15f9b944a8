/*
 * Holds an amount of silver, gold and rubies as a plunder item, created by Factory either from a
 * save or from a TreasureData asset's starting amounts. The static conversions use 10 silver per
 * gold and 100 gold per ruby, with integer truncation, and convertedGold gives the total in gold.
 * Add merges amounts and spills excess silver into gold and excess gold into rubies. Pay takes a
 * gold price in whole rubies first, then gold, then silver, breaking rubies into gold when needed.
 * As a slot it is priced at its converted gold, and CashOutGold turns another slot's cost into a
 * sale price.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    //
    // A Treasure Object script
    //

    public class Treasure : Plunder, SlotInterface
    {
        /// <summary>
        /// Exchange rates are 10 silver per gold and 100 gold per ruby, so one ruby is 1000 silver.
        /// The MAX values are the caps above which Add spills the excess into the next
        /// denomination.
        /// </summary>
        private const int       SILVER_PER_GOLD = 10;
        private const int       SILVER_MAX = 999;
        private const int       GOLD_PER_RUBY = 100;
        private const int       GOLD_MAX = 99999;

        /// <summary>
        /// The percentage of a slot's cost that CashOutGold pays out.
        /// </summary>
        public const int        CASH_OUT_PERCENTAGE = 25;

        private static PlunderResource<Treasure, TreasureData> s_resources;

        private TreasureData    m_data;

        private int             m_silver;
        private int             m_gold;
        private int             m_ruby;

        private Treasure()
        { }

        //
        // Set up the unity object factory
        //

        public static void SetupFactory ()
        {
            // This literal path is the same as TreasureData.RESOURCE_FOLDER.
            s_resources = new PlunderResource<Treasure,TreasureData> (Factory, "Dungeon/Plunders/Treasures");
            Plunder.AddFactory (typeof (Treasure), typeof (TreasureData), s_resources);
        }

        //
        // Factory - called by InterfaceFactory to create an instance from data
        //

        private static Treasure Factory (ScriptableObject data, PlunderSave save)
        {
            Treasure newClass = null;

            // The type checks are exact, as in the other plunder factories. On failure an error is
            // logged and null is returned.
            if (data == null)
                Debug.LogError ("Treasure data missing");
            else if (data.GetType() != typeof (TreasureData))
                Debug.LogError ("Treasure data mismatch: " + data.GetType().Name);
            else if (save != null && save.GetType() != typeof (PlunderSave))
                Debug.LogError ("Treasure save mismatch: " + save.GetType().Name);
            else
            {
                newClass = new Treasure();
                newClass.InitializeTreasure (data as TreasureData, save);
            }

            return newClass;
        }

        //
        // Initialize the Treasure
        //

        private void InitializeTreasure (TreasureData data,
                                         PlunderSave save)
        {
            InitializePlunder (data.name, data.plunder);

            m_data = data;

            // A save restores the amounts it recorded; otherwise the asset's starting amounts are
            // copied. The amounts are ints, so later Add and Pay calls leave the asset unchanged.
            if (save != null)
            {
                m_silver = save.silver;
                m_gold = save.gold;
                m_ruby = save.ruby;
            }
            else
            {
                m_silver = m_data.silver;
                m_gold = m_data.gold;
                m_ruby = m_data.ruby;
            }
        }

        //
        // Get save data that will allow creation at a later time
        //

        public override PlunderSave GetSave ()
        {
            return new PlunderSave()
            {
                type = GetType().Name,
                variant = m_data.name,
                silver = m_silver,
                gold = m_gold,
                ruby = m_ruby,
            };
        }

        //
        // UI sprite representing the treasure
        //

        public override Sprite uiSprite
        {
            get
            {
                // A single ruby picks the gem sprite even when coins are present. Coins alone pick
                // the coin sprite, and an empty treasure falls back to the asset's own sprite.
                if (ruby > 0)
                    return Master.instance.gemSprite;
                else if ((silver + gold) > 0)
                    return Master.instance.coinSprite;
                else
                    return m_data.plunder.uiSprite;
            }
        }

        //
        // SlotInterface - how to get displayable copies of this plunder
        //

        public override SlotInterface slotInterface => this;

        //
        // Traits
        //

        public override void AccumulateTraits (Attributes traits)
        {
        }

        //
        // Exact copy?
        //

        public override bool IsExactDuplicate (Plunder plunder)
        {
            // Always false, so no two treasures count as exact duplicates.
            return false;
        }

        //
        // Translate a slot object into a gold value
        //

        public static int CashOutGold (SlotInterface slotObj)
        {
            int cost = 0;

            // A null slot object is worth 0. With integer math, a cost of 40 gives 40 * 25 / 100 =
            // 10 gold, and a cost of 3 gives 0.
            if (slotObj != null)
                cost = slotObj.slotCost * CASH_OUT_PERCENTAGE / GOLD_PER_RUBY;

            return cost;
        }

        //
        // Conversions
        //

        public int silver => m_silver;
        public int gold => m_gold;
        public int ruby => m_ruby;

        public int convertedSilver => silver + GoldToSilver (gold) + RubyToSilver (ruby);
        /// <summary>
        /// Conversions truncate: 25 silver, 3 gold and 1 ruby give 2 + 3 + 100 = 105 gold, and the
        /// odd 5 silver is dropped.
        /// </summary>
        public int convertedGold => SilverToGold (m_silver) + gold + RubyToGold (ruby);

        public static int SilverToGold (int silver) => silver / SILVER_PER_GOLD;
        /// <summary>
        /// Both divisions truncate, so 2500 silver becomes 250 gold, then 2 rubies.
        /// </summary>
        public static int SilverToRuby (int silver) => silver / SILVER_PER_GOLD / GOLD_PER_RUBY;

        public static int GoldToSilver (int gold) => gold * SILVER_PER_GOLD;
        public static int GoldToRuby (int gold) => gold / GOLD_PER_RUBY;

        public static int RubyToSilver (int ruby) => ruby * GOLD_PER_RUBY * SILVER_PER_GOLD;
        public static int RubyToGold (int ruby) => ruby * GOLD_PER_RUBY;

        //
        // Add an amount of treasure
        //

        public void Add (Treasure treasure)
        {
            Add (treasure.silver, treasure.gold, treasure.ruby);
        }

        //
        // Add an amount of treasure
        //

        public void Add (int silver, int gold, int ruby)
        {
            // Convert overflow silver to gold

            m_silver += silver;
            // An overflow keeps about half the cap: 1200 silver spills (1200 - 499) / 10 = 70 gold
            // and leaves 500 silver. The spilled gold is added to the incoming gold, so it counts
            // in the gold check below.
            if (m_silver > SILVER_MAX)
            {
                int spill = (m_silver - SILVER_MAX / 2) / SILVER_PER_GOLD;
                gold += spill;
                m_silver -= spill * SILVER_PER_GOLD;
            }

            // Convert overflow gold to ruby

            m_gold += gold;
            if (m_gold > GOLD_MAX)
            {
                // The same rule applies to gold: 120000 gold spills (120000 - 49999) / 100 = 700
                // rubies and leaves 50000 gold.
                int spill = (m_gold - GOLD_MAX / 2) / GOLD_PER_RUBY;
                ruby += spill;
                m_gold -= spill * GOLD_PER_RUBY;
            }

            m_ruby += ruby;
        }

        //
        // Check if there is enough gold to buy something
        //

        public bool Pay (int gold)
        {
            // Returns false with nothing changed when the total in gold is too small; every other
            // path returns true.
            if (gold > convertedGold)
                return false;

            // Splits the price into whole rubies and leftover gold, so 250 gold owes 2 rubies and
            // 50 gold.
            int rubiesOwed = GoldToRuby (gold);
            int goldOwed = gold - RubyToGold (rubiesOwed);

            if (rubiesOwed > 0)
            {
                if (m_ruby >= rubiesOwed)
                    m_ruby -= rubiesOwed;
                else
                {
                    // Rubies that are missing are owed as gold instead. With 1 ruby, owing 2
                    // rubies and 50 gold leaves 0 rubies and 150 gold owed.
                    goldOwed += RubyToGold (rubiesOwed - m_ruby);
                    m_ruby = 0;
                }
            }

            if (goldOwed > 0)
            {
                // Rubies are broken into gold while gold and silver cannot cover the rest.
                while (m_ruby > 0 && m_gold + SilverToGold (m_silver) < goldOwed)
                {
                    m_ruby--;
                    m_gold += RubyToGold (1);
                }
                // Gold pays first and silver covers the rest at 10 silver per gold. Owing 50 with
                // 20 gold and 400 silver leaves 0 gold and 100 silver.
                if (m_gold >= goldOwed)
                    m_gold -= goldOwed;
                else
                {
                    m_silver -= GoldToSilver (goldOwed - m_gold);
                    m_gold = 0;
                    // If silver goes below zero, the shortfall is logged and silver is set to 0.
                    if (m_silver < 0)
                    {
                        Debug.LogError ("Purchase short by silver: " + (- m_silver));
                        m_silver = 0;
                    }
                }
            }

            return true;
        }

        string SlotInterface.name => name;

        /// <summary>
        /// As a slot a treasure has no kind or key, an empty display, no values and a detail that
        /// is just its label.
        /// </summary>
        SlotData.Kind SlotInterface.slot => SlotData.Kind.NONE;

        string SlotInterface.slotKey => null;

        bool SlotInterface.slotScarce => false;

        /// <summary>
        /// The slot cost is the treasure's whole value in gold.
        /// </summary>
        int SlotInterface.slotCost => convertedGold;

        string SlotInterface.slotDisplayName => "Treasure";

        bool SlotInterface.IsSlotAvailable (int level) => true;

        SlotDisplay SlotInterface.GetSlotDisplay (int level)
        {
            return new SlotDisplay()
            {
                icon = null,
                material = null,
                fill = 1.0f,
                aspect = null,
                rate = string.Empty
            };
        }

        string SlotInterface.GetSlotDetail (int level, Attributes attributes) => new SlotDetail ("Treasure").text;

        List<SlotValueData> SlotInterface.GetSlotValues (int level, Attributes attributes) => new List<SlotValueData>();
    }
}
