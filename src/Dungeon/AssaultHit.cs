/*
 * Immutable pair of an aspect and a damage amount, set once by the constructor and exposed
 * read-only.
 */
using UnityEngine;

namespace Dungeon
{
	public struct AssaultHit
	{
		private AspectInfo m_aspect;
		private int m_damage;
		
		public AssaultHit(AspectInfo aspect, int damage)
		{
			m_aspect = aspect;
			m_damage = damage;
		}
		
		public AspectInfo aspect
		{
			get
			{
				return m_aspect;
			}
		}
		
		public int damage
		{
			get
			{
				return m_damage;
			}
		}
	}
}
