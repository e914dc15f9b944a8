/*
 * Holds trait and resist totals as two tables keyed by every enum value, each starting at zero.
 * Tune methods add signed amounts from one entry, a list of tunes, or a whole other Attributes.
 * Stacked effects therefore combine by summing.
 */
using System;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon{
	public class Attributes{
		// MEMBERS
		
			Dictionary<TraitInfo.Kind, int> m_traits = new Dictionary<TraitInfo.Kind, int>();
			Dictionary<AspectInfo.Kind, int> m_resists = new Dictionary<AspectInfo.Kind, int>();
		
		// CREATION
		
			public Attributes(){
				Clear();
			}
			
			/// <summary>
			/// Copies another set by zeroing and then adding it, which works because Clear has
			/// already created every key.
			/// </summary>
			public Attributes(Attributes attributes){
				Clear();
				TuneAttributes(attributes);
			}
			
			private void _ForceCompile(){
				List<TraitTune> list = new List<TraitTune>();
				list.Clear();
				
				List<AspectTune> list2 = new List<AspectTune>();
				list2.Clear();
			}
		
		// VALUES
			
			public void Clear(){
				// Refilling every enum value keeps each key present, so the indexer reads and +=
				// updates below never meet a missing key.
				m_traits.Clear();
				foreach(TraitInfo.Kind k in Enum.GetValues(typeof(TraitInfo.Kind))){
					m_traits.Add(k, 0);
				}
								
				m_resists.Clear();
				foreach(AspectInfo.Kind k in Enum.GetValues(typeof(AspectInfo.Kind))){
					m_resists.Add(k, 0);
				}
			}
		
			public int GetTrait(TraitInfo.Kind trait){
				return m_traits[trait];
			}
		
			/// <summary>
			/// Always returns true; the amount is added, so a negative tune lowers the total.
			/// </summary>
			public bool TuneTrait(TraitInfo.Kind trait, int tune){
				m_traits[trait] += tune;
				return true;
			}
			
			public bool TuneTrait(TraitTune tune){
				m_traits[tune.trait] += tune.tune;
				return true;
			}
			
			public void TuneTraits(IEnumerable<TraitTune> tunes){
				foreach(TraitTune tune in tunes){
					TuneTrait(tune);
				}
			}

			public int GetResist(AspectInfo.Kind aspect){
				return m_resists[aspect];
			}
		
			public bool TuneResist(AspectTune tune){
				m_resists[tune.aspect] += tune.tune;
				return true;
			}
			
			public void TuneResists(IEnumerable<AspectTune> tunes){
				foreach(AspectTune tune in tunes){
					TuneResist(tune);
				}
			}
		
			/// <summary>
			/// Adds the other set entry by entry; e.g. a FIRE resist of 2 here and 1 in the other
			/// gives 3.
			/// </summary>
			public void TuneAttributes(Attributes tune){
				foreach(TraitInfo.Kind k in Enum.GetValues(typeof(TraitInfo.Kind))){
					m_traits[k] += tune.GetTrait(k);
				}
				foreach(AspectInfo.Kind k in Enum.GetValues(typeof(AspectInfo.Kind))){
					m_resists[k] += tune.GetResist(k);
				}
			}
	}
}
