/*
 * Turns attack, defense and critical rolls into hit and critical chances and an estimated damage.
 */
using UnityEngine;

namespace Dungeon
{
	public struct AssaultRollData
	{
		public int rollAttack { get; set; }
		public int rollDefense { get; set; }
		public int rollCritical { get; set; }
		/// <summary>
		/// Chance falls by 0.05 per point that attack exceeds defense: attack 14 and defense 10
		/// give 0.8, clamped to 0..1.
		/// </summary>
		public float chanceAttack { get { return Mathf.Clamp(1f - (rollAttack - rollDefense) / 20.0f, 0.0f, 1.0f); } }
		public float chanceCritical { get { return Mathf.Clamp(1f - rollCritical / 20f, 0.0f, 1.0f); } }

		public int EstimateDamage(AssaultDamageData damageData)
		{
			float estimate = chanceAttack * (damageData.normalMax + damageData.normalOngoing);
			estimate += chanceCritical * (damageData.criticalMax - damageData.normalMax + damageData.criticalOngoing + damageData.criticalBoost.boostMax + damageData.criticalBoost.boostOngoing);
			return (int)estimate;
		}
	}
}
