/*
 * Holds the tuning for one kind of assault and turns it into combat results. CalculateAttack
 * builds attack, defense and critical thresholds from the attacker's and target's traits plus any
 * boost and skill bonus. Attack compares a supplied roll against those thresholds to choose miss,
 * hit or critical with a percentage scale, then rolls damage from AssaultDamage and scales it. The
 * cooldown helpers work from a counter that starts at baseCoolDown + 1, and the Play methods spawn
 * non-looping effects and play clips through a given sound source.
 */
using FunSound;
using QuareVia;
using WP8Native;
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
public class AssaultData : ScriptableObject
{
	public const string RESOURCE_FOLDER = "Dungeon/Plunders/Projectiles";

	const string ASSAULT_EFFECT_LAYER = "Drop";
	const int ASSAULT_EFFECT_ORDER = 100;

	#region Constructors

	[SerializeField, HeaderAttribute("Assault")]
	float m_rangeMin;

	[SerializeField]
	float m_rangeMax;

	[SerializeField]
	TraitInfo.Kind m_attack;

	[SerializeField]
	TraitInfo.Kind m_defend;

	/// <summary>
	/// Width of the critical window at the top of the roll; criticalPercent and the rollCritical
	/// threshold both derive from it.
	/// </summary>
	[SerializeField]
	int m_criticalRoll;

	[SerializeField]
	AssaultDamage m_damage;

	[SerializeField]
	int m_baseCoolDown;

	[SerializeField, HeaderAttribute("Audio")]
	AudioClip m_hitAudioClip;

	[SerializeField]
	AudioClip m_missAudioClip;
	
	[SerializeField, HeaderAttribute("Effects")]
	EffectAnim m_shootEffect;
	
	[SerializeField]
	EffectAnim m_hitEffect;


	#endregion Constructors


	#region Properties/Indexers

	public float rangeMin
	{
		get
		{
			return this.m_rangeMin;
		}
	}

	public float rangeMax
	{
		get
		{
			return this.m_rangeMax;
		}
	}

	public TraitInfo.Kind attack
	{
		get
		{
			return this.m_attack;
		}
	}

	/// <summary>
	/// Integer arithmetic: m_criticalRoll 3 gives 300 / 20 = 15.
	/// </summary>
	public int criticalPercent
	{
		get
		{
			return this.m_criticalRoll * 100 / 20;
		}
	}

	public AssaultDamage damage
	{
		get
		{
			return this.m_damage;
		}
	}

	public int baseCoolDown
	{
		get
		{
			return this.m_baseCoolDown;
		}
	}

	public EffectAnim shootEffect
	{
		get
		{
			return this.m_shootEffect;
		}
	}

	#endregion Properties/Indexers


	#region Methods

	public int StartCoolDown()
	{
		return StartCoolDown(this.baseCoolDown);
	}

	/// <summary>
	/// A counter starts one above the base, so a base of 3 starts at 4.
	/// </summary>
	public static int StartCoolDown(int coolDown)
	{
		return coolDown + 1;
	}

	public float GetCooldDownFill(int coolDown)
	{
		return GetCooldDownFill(coolDown, this.baseCoolDown);
	}

	/// <summary>
	/// Fraction of the cooldown already passed: base 3 with counter 4 gives 0, counter 2 gives 0.5,
	/// counter 0 gives 1. A base of zero or less always reads as full.
	/// </summary>
	public static float GetCooldDownFill(int coolDown, int baseCoolDown)
	{
		if(baseCoolDown > 0){
			return 1 - (float)coolDown / (baseCoolDown + 1);
		}else{
			return 1;
		}
	}

	/// <summary>
	/// The target radius is subtracted only for the rangeMax check, so larger targets are reached
	/// farther out: rangeMax 3, radius 0.5 and distance 3.4 is in range.
	/// </summary>
	public bool AssaultInRange(Piece target, float distance)
	{
		return	this.m_rangeMin <= distance &&
		this.m_rangeMax >= distance - target.targetRadius;
	}

	public AssaultRollData CalculateAttack(
		AssaultInterface assault,
		int attackLevel,
		Attributes attackStats,
		Attributes targetStats)
	{
		AssaultRollData rollData = new AssaultRollData();

		// C# integer division truncates toward zero: trait 15 gives 2, and trait 7 gives -1.
		rollData.rollAttack = (attackStats.GetTrait(this.m_attack) - 10) / 2;
		rollData.rollDefense = targetStats.GetTrait(this.m_defend);

		BoostData boost = assault.boostData;
		if(boost != null){
			rollData.rollAttack += boost.bonus;
		}

		AssaultSkill skillBoost = assault.GetSkillBoost(attackLevel);
		if(skillBoost != null){
			rollData.rollAttack += skillBoost.attackTune;
		}

		// Lowest natural roll that counts as a full critical: m_criticalRoll 2 gives 19.
		rollData.rollCritical = 20 - this.m_criticalRoll + 1;

		return rollData;
	}

	public List<AssaultHit> Attack(
		AssaultInterface assault,
		int attackLevel,
		Attributes attackStats,
		int attackRoll,
		Attributes targetStats,
		out AssaultData hitAssault)
	{
		// Replaced by the boost's critical assault only when a boosted critical adds a second hit.
		hitAssault = this;

		// Attack calculation:
		AssaultRollData rollData = CalculateAttack(assault, attackLevel, attackStats, targetStats);

		int trueAttack = rollData.rollAttack + attackRoll;

		Thing.BoolHit boolHit = Thing.BoolHit.MISS;
		int criticalOrder = 0;

		// Branch order matters. A natural 1 or less always misses, and rolls at or above
		// rollCritical are full criticals. The two rolls just below give partial criticals, so
		// with rollCritical 19 a roll of 17 gives 70 and 18 gives 85. Only after that is the
		// modified attack compared with defense.
		if(attackRoll <= 1){
			// Auto-miss natural result.

		}else if(attackRoll >= rollData.rollCritical){
			boolHit = Thing.BoolHit.CRITICAL;
			criticalOrder = 100;

		}else if(attackRoll >= rollData.rollCritical - 2){
			boolHit = Thing.BoolHit.CRITICAL;
			criticalOrder = 70 + (attackRoll - (rollData.rollCritical - 2)) * 15;

		}else if(trueAttack >= rollData.rollDefense){
			boolHit = Thing.BoolHit.HIT;
			criticalOrder = 100;

		}else if(attackRoll > 3){
			boolHit = Thing.BoolHit.HIT;
			// Glancing hit scaled by how close the attack came: defense 15 and trueAttack 12 give
			// 9 * 100 / 12 = 75. The result can be zero or negative, and the clamp below raises it
			// to 1.
			criticalOrder = (trueAttack - 3) * 100 / (rollData.rollDefense - 3);
		}

		// Damage calculation:
		List<AssaultHit> results = new List<AssaultHit>();

		BoostData boost = assault.boostData;
		AssaultSkill skillBoost = assault.GetSkillBoost(attackLevel);
		AssaultDamageData damage = this.m_damage.CalculateDamage(
			attackStats,
			boost,
			skillBoost,
			targetStats);

		if(boolHit == Thing.BoolHit.CRITICAL){
			// Integer Random.Range excludes its upper bound, hence the + 1 so that criticalMax can
			// be rolled. The scaled value is then clamped into 1..criticalMax.
			int criticalRolled = Random.Range(damage.criticalMin, damage.criticalMax + 1) * criticalOrder / 100;
			criticalRolled = Mathf.Clamp(criticalRolled, 1, damage.criticalMax);
			results.Add(new AssaultHit(this.m_damage.aspect, criticalRolled));

			// The second hit needs a positive critical boost range and a boost that names a
			// critical assault.
			if(
				damage.criticalBoost.boostMax > 0 &&
				boost != null &&
				boost.criticalAssault != null){
				hitAssault = boost.criticalAssault;

				int criticalBoosted = Random.Range(damage.criticalBoost.boostMin, damage.criticalBoost.boostMax + 1) * criticalOrder / 100;
				criticalBoosted = Mathf.Clamp(criticalBoosted, 1, damage.criticalBoost.boostMax);
				results.Add(new AssaultHit(boost.criticalAssault.damage.aspect, criticalBoosted));
			}

		}else if(boolHit == Thing.BoolHit.HIT){
			// Same scaling as for criticals: range 4..8, a roll of 6 and order 75 give 450 / 100 =
			// 4. A miss leaves the list empty.
			int normalRolled = Random.Range(damage.normalMin, damage.normalMax + 1) * criticalOrder / 100;
			normalRolled = Mathf.Clamp(normalRolled, 1, damage.normalMax);
			results.Add(new AssaultHit(this.m_damage.aspect, normalRolled));
		}

		return results;
	}

	/// <summary>
	/// Call during animated attacks.
	/// </summary>
	public EffectAnim PlayShoot(Transform parent)
	{
		// Spawns only a non-looping effect, at the origin under parent. A looping effect is logged
		// and null is returned, as it is when no effect is set.
		if(this.m_shootEffect != null && !this.m_shootEffect.HasLoop()){
			return EffectAnim.Create(
				Int2.ZERO,
				this.m_shootEffect,
				ASSAULT_EFFECT_LAYER,
				ASSAULT_EFFECT_ORDER,
				parent);

		}else if(this.m_shootEffect != null){
			Debug.LogError("Shoot effect loops: " + this.name);
		}
		return null;
	}

	/// <summary>
	/// Call during timed attacks.
	/// </summary>
	public EffectAnim PlayHit(Transform parent, SoundSource source)
	{
		// Hit audio plays at full volume even when the effect is missing or loops.
		PlayHit(source, 1);

		if(this.m_hitEffect != null && !this.m_hitEffect.HasLoop()){
			return EffectAnim.Create(
				Int2.ZERO,
				this.m_hitEffect,
				ASSAULT_EFFECT_LAYER,
				ASSAULT_EFFECT_ORDER,
				parent);

		}else if(this.m_hitEffect != null){
			Debug.LogError("Hit effect loops: " + this.name);
		}
		return null;
	}

	public void PlayHit(SoundSource source, float volumeScale)
	{
		if(source != null && this.m_hitAudioClip != null){
			source.Play(this.m_hitAudioClip, volumeScale);
		}
	}

	public void PlayMiss(SoundSource source)
	{
		if(source != null && this.m_missAudioClip != null){
			source.Play(this.m_missAudioClip);
		}
	}

	#endregion Methods
}

}
