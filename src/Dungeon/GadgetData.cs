/*
 * Serializable block of equipment stats embedded in boot and helmet assets: durability, base trait
 * tunes, render data and an optional boost. GetBaseTraits merges extra tunes into a copy of the
 * base list. GetBaseValues turns the merged list into icon and number pairs for slot display.
 */
using FunSound;
using QuareVia;
using WP8Native;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
/// Gadget plunder data.
/// </summary>
[Serializable]
public class GadgetData
{
	#region Constructors

	[SerializeField, HeaderAttribute("Gadget")]
	int m_durability;

	[SerializeField]
	List<TraitTune> m_baseTunes;

	[SerializeField]
	AspectRenderData m_aspectData;

	[SerializeField]
	BoostData m_boost;

	#endregion Constructors


	#region Properties/Indexers

	public int durability
	{
		get
		{
			return this.m_durability;
		}
	}

	public AspectRenderData aspectData
	{
		get
		{
			return this.m_aspectData;
		}
	}

	public BoostData boost
	{
		get
		{
			return this.m_boost;
		}
	}

	#endregion Properties/Indexers


	#region Methods

	public IEnumerable<TraitTune> GetBaseTraits(IEnumerable<TraitTune> extraTraits)
	{
		// Working on a copy leaves the serialized list unchanged. An extra tune for a trait
		// already in the list adds to it, so base +2 and extra +1 give +3; otherwise the extra
		// tune is appended.
		List<TraitTune> results = new List<TraitTune>(this.m_baseTunes);
		if(extraTraits != null){
			foreach(TraitTune extra in extraTraits){
				bool found = false;
				for(int i = 0; i < results.Count; i++){
					if(results[i].trait == extra.trait){
						results[i] = new TraitTune(extra.trait, results[i].tune + extra.tune);
						found = true;
						break;
					}
				}

				if(!found){
					results.Add(extra);
				}
			}
		}
		return results;
	}

	public List<SlotValueData> GetBaseValues(IEnumerable<TraitTune> extraTraits)
	{
		List<SlotValueData> values = new List<SlotValueData>();

		IEnumerable<TraitTune> tunes = this.GetBaseTraits(extraTraits);

		foreach(TraitTune tune in tunes){
			TraitInfo info = TraitInfo.GetInfo(tune.trait);
			// Traits without info or without an icon are left out of the display.
			if(info != null && info.iconSprite != null){
				int totalTune = tune.tune;
				// Boost tunes for the same trait are added only to the shown number; GetBaseTraits
				// does not include them.
				if(this.m_boost != null){
					foreach(TraitTune boost in this.m_boost.baseTraits){
						if(boost.trait == tune.trait){
							totalTune += boost.tune;
						}
					}
				}

				SlotValueData data = new SlotValueData(info.iconSprite, totalTune.ToString());
				values.Add(data);
			}
		}

		return values;
	}

	#endregion Methods
}

}
