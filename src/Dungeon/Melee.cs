/*
 * Monster melee attack built on MonsterMelee data; Character.HandleAssaultAction reads it through
 * AssaultInterface. It targets only players and keeps a cooldown in turns: UseAttack sets it and
 * ProcessTurn counts it down.
 */
namespace Dungeon
{
	public class Melee : AssaultInterface
	{
		public enum Available { READY, COOL_DOWN, TOO_FAR, NO_PLAYER };

		MonsterMelee m_data;
		int m_coolDown;

		Melee(MonsterMelee data)
		{
			m_data = data;
			m_coolDown = 0;
		}

		BoostData AssaultInterface.boostData { get { return m_data.boost; } }

		/// <summary>
		/// No skill boost, so Character skips the boost aspects on a hit.
		/// </summary>
		AssaultSkill AssaultInterface.GetSkillBoost(int level) { return null; }
		AssaultData AssaultInterface.GetAssaultData(int level) { return m_data.assault; }
		bool AssaultInterface.GetAnimation(out string animation, out bool showTrail)
		{
			if(!string.IsNullOrEmpty(m_data.animation))
			{
				animation = m_data.animation;
				showTrail = m_data.showTrail;
				return true;
			}
			
			animation = string.Empty;
			showTrail = false;
			return false;
		}
		void AssaultInterface.AssaultComplete() { }

		public static Melee Create(MonsterMelee data)
		{
			return new Melee(data);
		}
		public string name { get { return m_data.assault.name; } }

		/// <summary>
		/// For a player target, roll and damage figures are computed even when the attack cannot be
		/// used, so callers can still read them.
		/// </summary>
		public Available AttackAvailable(Character actor, Attributes actorStats,
			Piece target, Attributes targetStats,
			out AssaultRollData rollData, out AssaultDamageData damageData)
		{
			if(target is Player)
			{
				rollData = m_data.assault.CalculateAttack(this,actor.level,actorStats,targetStats);
				damageData = m_data.assault.damage.CalculateDamage(actorStats,m_data.boost,null,targetStats);
				if(m_coolDown>0) return Available.COOL_DOWN;
				
				float distance = actor.mapPosition.DistanceTo(target.mapPosition);
				return m_data.assault.AssaultInRange(target,distance)?Available.READY:Available.TOO_FAR;
			}
			
			rollData = new AssaultRollData();
			damageData = new AssaultDamageData();
			return Available.NO_PLAYER;
		}
		public bool UseAttack(Character actor, Piece target)
		{
			if(target==null || !(target is Player))
			{
				UnityEngine.Debug.LogError("Melee target invalid: " + name);
			}
			else if(m_coolDown>0)
			{
				UnityEngine.Debug.LogError("Melee is cooling down: " + name);
			}
			else
			{
				// The cooldown is set before the assault starts.
				m_coolDown = m_data.assault.StartCoolDown();
				actor.HandleAssaultAction(target,this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true while still cooling: a cooldown of 2 ticks to 1, then 0, and the next call
		/// returns false.
		/// </summary>
		public bool ProcessTurn()
		{
			if(m_coolDown>0)
			{
				m_coolDown--;
				return true;
			}
			return false;
		}
	}
}
