/*
 * Base class for equipment that wears out. It keeps a GadgetData and a degradation count, which
 * comes from a save or starts at zero. condition, unusable and repairCost derive from that count
 * against durability. DegradeCondition adds one wear and tells GameScene once durability is used
 * up. AccumulateTraits applies the base traits and any boost traits and resists to an Attributes
 * set.
 */
using FunSound;
using QuareVia;
using WP8Native;
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
/// Piece's equipment base class.
/// </summary>
public abstract class Gadget : Plunder
{
	private const float FULL_REPAIR_COST = 0.75f;

	public enum Role
	{
		DEFENSE,
		ATTACK,
		MAGIC
	};

	GadgetData m_data;

	int m_degradation;

	protected Gadget()
	{}

	public AspectRenderData aspectData
	{
		get
		{
			return this.m_data.aspectData;
		}
	}

	public virtual AssaultInterface assault
	{
		get
		{
			return null;
		}
	}

	public virtual bool canDegrade
	{
		get
		{
			return m_data.durability > 0;
		}
	}

	public int degradation
	{
		get
		{
			return this.m_degradation;
		}
	}

	public int condition
	{
		get
		{
			if(this.canDegrade){
				// Integer percentage left: durability 8 and degradation 3 give 100 - 37 = 63.
				return 100 - (this.degradation * 100 / this.m_data.durability);
			}
			return 100;
		}
	}

	protected virtual int fullGadgetCost
	{
		get
		{
			return 0;
		}
	}

	protected void InitializeGadget(
		string name,
		PlunderData plunder,
		GadgetData data,
		PlunderSave save)
	{
		InitializePlunder(name, plunder);
		this.m_data = data;

		if(save != null){
			this.m_degradation = save.degrade;
		}else{
			this.m_degradation = 0;
		}
	}

	public override bool unusable
	{
		get
		{
			return this.canDegrade && this.degradation >= this.m_data.durability;
		}
	}

	public override bool UpgradeCondition(Plunder plunder)
	{
		// Only an exact duplicate can upgrade this gadget, and the upgrade is a full repair that
		// returns false when nothing was worn.
		if(plunder is Gadget && IsExactDuplicate(plunder)){
			return RepairCondition();
		}

		Debug.LogError("Gadget upgrade mismatch: " + plunder.name);
		return false;
	}

	#region Attributes

	public override void AccumulateTraits(Attributes traits)
	{
		IEnumerable<TraitTune> tunes = this.GetBaseTraits();

		traits.TuneTraits(tunes);

		if(this.m_data.boost != null){
			traits.TuneTraits(this.m_data.boost.baseTraits);
			traits.TuneResists(this.m_data.boost.baseResists);
		}
	}

	#endregion Attributes


	#region Degradation

	public int repairCost
	{
		get
		{
			if(this.canDegrade && this.degradation > 0){
				float fullRepair = (float)this.degradation / this.m_data.durability;
				// Share worn times 0.75 of the full cost, rounded half up: durability 10,
				// degradation 4 and full cost 50 give 15.
				return (int)((fullRepair * FULL_REPAIR_COST * this.fullGadgetCost) + 0.5f);
			}
			Debug.LogError("No repair cost: " + this.name);
			return 0;
		}
	}

	public void DegradeCondition()
	{
		if(this.canDegrade){
			// Degradation keeps growing past durability, so GameScene is told again on every call
			// after that point.
			if(++this.m_degradation >= this.m_data.durability){
				GameScene.instance.PlayerGadgetDegraded(this);
			}
		}
	}

	public bool RepairCondition()
	{
		if(this.canDegrade && this.degradation > 0){
			this.m_degradation = 0;
			return true;
		}
		return false;
	}

	#endregion Degradation


	#region Overridables

	protected virtual IEnumerable<TraitTune> GetBaseTraits()
	{
		return this.m_data.GetBaseTraits(null);
	}

	#endregion Overridables
}

}
