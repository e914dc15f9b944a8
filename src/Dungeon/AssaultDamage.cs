/*
 * Turns dice settings, attributes, skill, boost and defenses into min/max damage ranges for normal
 * and critical hits, plus total ongoing damage. CalculateDamage builds the base ranges, then
 * applies the skill multiplier, one attribute trait, the negated resist and the boost bonus. It
 * then scales everything by Master.instance.hitPointScale. If the boost carries a critical
 * assault, that assault's CalculateBoostDamage fills criticalBoost. GetDamageValues runs
 * CalculateDamage without a skill or defenses to build icon/value pairs for display.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
	/// <summary>
	/// Min/max range and ongoing total for a boost's critical damage; Add and Multiply change only
	/// the range, while Scale also multiplies the ongoing total.
	/// </summary>
	public struct BoostDamageData
	{
		public int boostMin { get; set; }
		public int boostMax { get; set; }
		public int boostOngoing { get; set; }

		public void Add(int add)
		{
			boostMin += add;
			boostMax += add;
		}

		public void Multiply(int multiply)
		{
			boostMin *= multiply;
			boostMax *= multiply;
		}

		public void Scale(int scale)
		{
			boostMin *= scale;
			boostMax *= scale;

			boostOngoing *= scale;
		}
	}

	public struct AssaultDamageData
	{
		public int normalMax { get; set; }
		public int normalMin { get; set; }
		public int normalOngoing { get; set; }
		public int criticalMin { get; set; }
		public int criticalMax { get; set; }
		public int criticalOngoing { get; set; }
		public BoostDamageData criticalBoost { get; set; }
		
		/// <summary>
		/// Adds to both the normal and critical ranges but not to the ongoing totals, so trait,
		/// resist and boost bonuses never change ongoing damage; nothing clamps the result, so a
		/// large resist can push min or max below zero.
		/// </summary>
		public void Add(int add)
		{
			normalMin += add;
			normalMax += add;
			criticalMin += add;
			criticalMax += add;
		}

		public void Multiply(int multiply)
		{
			normalMin *= multiply;
			normalMax *= multiply;
			criticalMin *= multiply;
			criticalMax *= multiply;
		}
		
		public void Scale(int scale)
		{
			normalMin *= scale;
			normalMax *= scale;
			normalOngoing *= scale;
			
			criticalMin *= scale;
			criticalMax *= scale;
			criticalOngoing *= scale;
		}
	}

	[System.Serializable]
	public class AssaultDamage
	{
		[SerializeField]
		[Header("Normal")]
		private AspectInfo m_aspect;
		[SerializeField]
		private int m_damageRolls;
		[SerializeField]
		private int m_damageDie;
		[SerializeField]
		[Header("Critical")]
		private CriticalCalc m_critcalCalc;
		[SerializeField]
		private int m_critcalValue;
		
		/// <summary>
		/// MAX makes critical min and max both equal the normal max; ROLLS uses m_critcalValue as
		/// the roll count; MULTIPLY multiplies the normal roll count by it.
		/// </summary>
		public enum CriticalCalc
		{
			MAX,
			ROLLS,
			MULTIPLY
		}
		
		public AspectInfo aspect
		{
			get
			{
				return m_aspect;
			}
		}
		
		/// <summary>
		/// Unscaled normal maximum before any modifiers, e.g. 2 rolls of a 6 die gives 12.
		/// </summary>
		public int rawDamage
		{
			get
			{
				return (m_damageRolls * m_damageDie);
			}
		}
		
		public AssaultDamageData CalculateDamage(Attributes attributes, BoostData boost, AssaultSkill skill, Attributes defenses)
		{
			int damageHealth = 0;
			int damageMagic = 0;
			
			if (attributes != null)
			{
				damageHealth = attributes.GetTrait(TraitInfo.Kind.DAMAGE_HEALTH);
				damageMagic += attributes.GetTrait(TraitInfo.Kind.DAMAGE_MAGIC);
			}
			
			int defenseResist = 0;
			if (defenses != null)
			{
				// Stored negated so it can be added like any other modifier; with no defenses it
				// stays 0.
				defenseResist = (0 - defenses.GetResist(aspect.kind));
			}
			
			AssaultDamageData results = new AssaultDamageData();
			results.normalMin = m_damageRolls; // NOTE: Needs to be the minimum of normal or critical for min reporting UI reasons
			results.normalMax = (results.normalMin * m_damageDie);
			
			if (aspect.isOngoing)
			{
				AspectOngoingData ongoingData = aspect.ongoingData;

				// Adding the negated resist lowers the damage, so a resist of 2 on an ongoing
				// damage of 3 gives 1 per interval; clamped at zero.
				int ongoingDamage = Mathf.Max(0, (ongoingData.damage + defenseResist));

				results.normalOngoing = ongoingDamage * ongoingData.intervals;
			}
			else
			{
				results.normalOngoing = 0;
			}

			results.criticalOngoing = 0; // NOTE: Ongoing damage never criticals


			// Example with 2 rolls of a 6 die, where normal is 2..12: ROLLS with value 3 gives
			// 3..18, MULTIPLY with value 3 gives 6..36, and MAX gives 12..12.
			switch (m_critcalCalc)
			{
			case CriticalCalc.ROLLS:
				results.criticalMin = m_critcalValue;
				results.criticalMax = (results.criticalMin * m_damageDie);
				break;
				
			case CriticalCalc.MULTIPLY:
				results.criticalMin = (m_damageRolls * m_critcalValue);
				results.criticalMax = (results.criticalMin * m_damageDie);
				break;
				
			case CriticalCalc.MAX:
			default:
				int maxDamage = results.normalMax;
				results.criticalMin = maxDamage;
				results.criticalMax = maxDamage;
				break;
			}

			// A multiplier of 0 or below leaves the ranges untouched. With a multiplier of 2 and a
			// resist of 1, a 2..12 range becomes 4..24, then 3..23 before scaling.
			if (skill != null && skill.damageMultiply > 0)
			{
				results.Multiply(skill.damageMultiply);
			}

			// Only one trait applies: magic aspects take DAMAGE_MAGIC, non-magic HEALTH aspects
			// take DAMAGE_HEALTH, and all others get none.
			if (aspect.magic)
			{
				results.Add(damageMagic);
			}
			else if (aspect.kind == AspectInfo.Kind.HEALTH)
			{
				results.Add(damageHealth);
			}
			
			// Modifier is always drawn from the defenses
			results.Add(defenseResist);

			if (boost != null)
			{
				int boostDamage = boost.bonus;
				// The boost bonus is multiplied separately because it is added after the ranges
				// were already multiplied.
				if (skill != null && skill.damageMultiply > 0)
				{
					boostDamage *= skill.damageMultiply;
				}
				
				results.Add(boostDamage);
			}

			// Scaling comes last, so every flat bonus added above is scaled too.
			results.Scale(Master.instance.hitPointScale);

			if (boost != null && boost.criticalAssault != null)
			{
				if (boost.criticalAssault.damage.aspect == aspect)
				{
					// If we use the same assault for our boost, we dont mix in player attributes since we did above
					results.criticalBoost = boost.criticalAssault.damage.CalculateBoostDamage(null, skill, defenses);
				}
				else
				{
					// We are using a different aspect so mix in player atts etc
					results.criticalBoost = boost.criticalAssault.damage.CalculateBoostDamage(attributes, skill, defenses);
				}
			}
		
			return results;
		}
		
		/// <summary>
		/// Runs the same base, multiplier, trait and resist steps as CalculateDamage, without
		/// criticals or a boost bonus. Null attributes skip the trait, which CalculateDamage relies
		/// on when the boost shares this aspect.
		/// </summary>
		public BoostDamageData CalculateBoostDamage(Attributes attributes, AssaultSkill skill, Attributes defenses)
		{
			//begin base damage calc
			int defenseResist = 0;
			if (defenses != null)
			{
				defenseResist = (0 - defenses.GetResist(aspect.kind));
			}

			BoostDamageData results = new BoostDamageData();
			results.boostMin = m_damageRolls;
			results.boostMax = (results.boostMin * m_damageDie);

			if (aspect.isOngoing)
			{
				AspectOngoingData ongoingData = aspect.ongoingData;

				int ongoingDamage = Mathf.Max(0, (ongoingData.damage + defenseResist));
				
				results.boostOngoing = ongoingDamage * ongoingData.intervals;
			}
			else
			{
				results.boostOngoing = 0;
			}
			//end base damage calc

			if (skill != null && skill.damageMultiply > 0)
			{
				results.Multiply(skill.damageMultiply);
			}
			
			//begin bonis damage calc
			if (attributes != null)
			{
				if (aspect.magic)
				{
					results.Add(attributes.GetTrait(TraitInfo.Kind.DAMAGE_MAGIC));
				}
				else if (aspect.kind == AspectInfo.Kind.HEALTH)
				{
					results.Add(attributes.GetTrait(TraitInfo.Kind.DAMAGE_HEALTH));
				}
			}

			// Modifier is always drawn from the defenses
			results.Add(defenseResist);
			//end bonus damage calc

			results.Scale(Master.instance.hitPointScale);

			return results;
		}

		public List<SlotValueData> GetDamageValues(Attributes attributes, BoostData boost)
		{
			List<SlotValueData> results = new List<SlotValueData>();

			// With no skill and no defenses, the displayed values omit the skill multiplier and
			// any resist.
			AssaultDamageData data = CalculateDamage(attributes, boost, null, null);
			if (data.criticalMax > 0)
			{
				results.Add(new SlotValueData(m_aspect.iconSprite, data.criticalMax.ToString()));
			}

			// Entries appear only for values above zero; the boost checks guard the aspect lookup.
			if (data.criticalBoost.boostMax > 0 && boost != null && boost.criticalAssault != null)
			{
				results.Add(new SlotValueData(boost.criticalAssault.damage.aspect.iconSprite, data.criticalBoost.boostMax.ToString()));
			}

			return results;
		}
	}
}
