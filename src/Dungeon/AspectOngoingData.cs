/*
 * Serializable settings for an aspect that lasts over time: duration, trait and resist tunes,
 * periodic damage and its interval, movement and assault flags, and a looping effect. A positive
 * duration is what marks the aspect as ongoing.
 */
using System;
using System.Collections.Generic;
using QuareVia;
using UnityEngine;


namespace Dungeon{
	[Serializable]
	public class AspectOngoingData{
	
		[SerializeField] int m_duration;
		[SerializeField] List<TraitTune> m_tunes;
		[SerializeField] List<AspectTune> m_resists;
		
		[SerializeField] int m_damage;
		[SerializeField] int m_interval;
		
		[SerializeField] bool m_noMove;
		[SerializeField] bool m_forceMove;
		[SerializeField] bool m_noAssault;
		
		[SerializeField] EffectAnim m_effect;
		
		
		
		public bool isOngoing{get{ return m_duration > 0;}}
		
		public int duration{get{ return m_duration;}}
		public int interval{get{ return m_interval;}}
		
		/// <summary>
		/// Counts intervals including tick zero; duration 6 and interval 2 give 4, and a zero or
		/// negative interval gives 0.
		/// </summary>
		public int intervals{
			get{ return interval > 0 ? duration / interval + 1 : 0;}
		}
		
		public List<TraitTune> tunes{get{ return m_tunes;}}
		public List<AspectTune> resists{get{ return m_resists;}}

		public int damage{get{ return m_damage;}}
		
		public bool noMove{get{ return m_noMove;}}
		public bool forceMove{get{ return m_forceMove;}}
		public bool noAssault{get{ return m_noAssault;}}
		
		public EffectAnim effect{get{ return m_effect;}}
	}
}
