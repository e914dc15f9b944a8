/*
 * Tracks one running ongoing aspect on a target. The constructor turns the aspect's trait tunes
 * into colored Data entries and spawns its effect if that effect loops. Each IsComplete call
 * advances a tick counter and works out any interval damage after resists. It releases the effect
 * once the duration is reached or resists cancel the damage. TuneAttributes adds the aspect's
 * trait and resist tunes to an Attributes set.
 */
using UnityEngine;
using QuareVia;
using System.Collections.Generic;

namespace Dungeon{
	public class AspectOngoing{
		private const string ASPECT_EFFECT_LAYER = "Drop";
		private const int ASPECT_EFFECT_ORDER = 50;
		
		private AspectInfo m_aspect;
		private EffectAnim m_effect;
		
		private int m_tick;

		private List<Data> m_traits = new List<Data>();

		public AspectInfo info{get{ return m_aspect;}}
		public System.Collections.Generic.IEnumerable<Data> traits{get{ return m_traits;}}

		/// <summary>
		/// Expects an ongoing aspect: ongoingData is null for any other, and it is dereferenced
		/// here.
		/// </summary>
		public AspectOngoing(ContainerCache renderParent, AspectInfo info){
			m_aspect = info;
			
			foreach(TraitTune tune in m_aspect.ongoingData.tunes){
				TraitInfo trait = TraitInfo.GetInfo(tune.trait);
				m_traits.Add(
					new Data(trait.kind, trait.color, tune.tune)
				);
			}
			
			// A configured effect that does not loop is only logged and never shown.
			if(m_aspect.ongoingData.effect != null && m_aspect.ongoingData.effect.HasLoop()){
				m_effect = EffectAnim.Create(
					Int2.ZERO,
					m_aspect.ongoingData.effect,
					ASPECT_EFFECT_LAYER,
					ASPECT_EFFECT_ORDER,
					renderParent.self.transform
				);
			} else if(m_aspect.ongoingData.effect != null) {
				Debug.LogError("Ongoing effect not looping: " + m_aspect.ongoingData.effect.name);
			}
			
			// Starts at -1 so the first IsComplete call lands on tick 0, which never deals damage;
			// RestartIntervals sets 0, so the next call lands on 1.
			m_tick = -1;
		}

		public void Release(){
			if(m_effect != null){
				EffectAnim.Release(ref m_effect);
			}
		}
		
		public void RestartIntervals(){
			m_tick = 0;
		}
		
		/// <summary>
		/// Example with duration 6, interval 2, damage 3 and resist 1: ticks 2, 4 and 6 each deal 2
		/// times hitPointScale, and the call reaching tick 6 returns true. With resist 3 or more,
		/// the first damage tick yields 0 and ends the aspect early.
		/// </summary>
		public bool IsComplete(Attributes defenses, out int damage){
			bool complete = (++m_tick) >= m_aspect.ongoingData.duration;
			
			// Damage lands only on positive multiples of a positive interval.
			if(m_aspect.ongoingData.damage > 0 && m_aspect.ongoingData.interval > 0 && m_tick > 0 && m_tick % m_aspect.ongoingData.interval == 0){
				damage = m_aspect.ongoingData.damage;
				
				if(defenses != null){
					damage = Mathf.Max(
						0,
						damage - defenses.GetResist(m_aspect.kind)
					);
				}
				
				if(damage > 0){
					// Net damage is multiplied by the global hit point scale only after resists
					// are subtracted.
					damage = damage * Master.instance.hitPointScale;
				} else {
					complete = true;
					damage = 0;
				}
			} else {
				damage = 0;
			}
			
			if(complete){
				Release();
			}
			
			return complete;
		}
		
		public void TuneAttributes(Attributes attributes){
			attributes.TuneTraits(m_aspect.ongoingData.tunes);
			attributes.TuneResists(m_aspect.ongoingData.resists);
		}

		public struct Data{
			public TraitInfo.Kind m_trait;
			public Color m_color;
			public int m_tune;

			public Data(TraitInfo.Kind trait, Color color, int tune){
				m_trait = trait;
				m_color = color;
				m_tune = tune;
			}

			public TraitInfo.Kind trait{get{ return m_trait;}}
			public Color traitColor{get{ return m_color;}}
			public int traitTune{get{ return m_tune;}}



		}
	}
}
