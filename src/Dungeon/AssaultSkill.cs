/*
 * Skill settings edited in the Unity inspector and exposed read-only. AssaultDamage reads
 * damageMultiply and applies it only when it is above zero, scaling the dice ranges and the boost
 * bonus.
 */
using UnityEngine;

namespace Dungeon
{
	[System.Serializable]
	public class AssaultSkill
	{
		[SerializeField]
		private int m_level;
		[SerializeField]
		private int m_attackTune;
		[SerializeField]
		private int m_damageMultiply;
		[SerializeField]
		private AspectInfo m_attackAspect;
		[SerializeField]
		private AspectInfo m_defenseAspect;
		
		public int level
		{
			get
			{
				return m_level;
			}
		}
		
		public int attackTune
		{
			get
			{
				return m_attackTune;
			}
		}
		
		public int damageMultiply
		{
			get
			{
				return m_damageMultiply;
			}
		}
		
		public AspectInfo attackAspect
		{
			get
			{
				return m_attackAspect;
			}
		}
		
		public AspectInfo defenseAspect
		{
			get
			{
				return m_defenseAspect;
			}
		}
	}
}
