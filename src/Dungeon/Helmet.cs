/*
 * Equipped helmet, built from a HelmetData asset by a factory that is registered with Plunder.
 * Most SlotInterface members forward to the asset through m_dataSlot, so name, cost and
 * availability come from the asset. GetSlotDetail is rebuilt here so that it reports this item's
 * current condition instead of the asset's fixed 100. Gadget keeps the wear, and GetSave writes it
 * back together with the asset name.
 */
using FunSound;
using QuareVia;
using WP8Native;
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
/// Armor plunder.
/// </summary>
public class Helmet : Gadget, SlotInterface
{
	#region Constructors

	static PlunderResource<Helmet, HelmetData> s_resources = null;

	HelmetData m_data;
	/// <summary>
	/// The same object as m_data, typed as SlotInterface, because HelmetData implements that
	/// interface explicitly.
	/// </summary>
	SlotInterface m_dataSlot;

	private Helmet()
	{}

	#endregion Constructors


	#region SlotInterface

	SlotData.Kind SlotInterface.slot
	{
		get
		{
			return m_dataSlot.slot;
		}
	}

	string SlotInterface.slotKey
	{
		get
		{
			return m_dataSlot.slotKey;
		}
	}

	bool SlotInterface.slotScarce
	{
		get
		{
			return m_dataSlot.slotScarce;
		}
	}

	int SlotInterface.slotCost
	{
		get
		{
			return m_dataSlot.slotCost;
		}
	}

	string SlotInterface.slotDisplayName
	{
		get
		{
			return m_dataSlot.slotDisplayName;
		}
	}

	bool SlotInterface.IsSlotAvailable(int level)
	{
		return m_dataSlot.IsSlotAvailable (level);
	}

	SlotDisplay SlotInterface.GetSlotDisplay(int level)
	{
		return m_dataSlot.GetSlotDisplay (level);
	}

	string SlotInterface.GetSlotDetail(int level, Attributes attributes)
	{
		SlotDetail detail = new SlotDetail(m_data.plunder, m_data.gadget.boost);
		detail.SetGadget(m_data.gadget, null, condition);
		detail.SetResistance(m_data.gadget.boost);
		return detail.text;
	}

	List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
	{
		return m_dataSlot.GetSlotValues (level, attributes);
	}

	#endregion SlotInterface


	#region Properties/Indexers

	public BipedHelmet bipedSprites
	{
		get
		{
			return this.m_data.sprites;
		}
	}

	#endregion Properties/Indexers


	#region Methods

	/// <summary>
	/// Factory is private, so helmets can be created from data or saves only after this
	/// registration with Plunder.
	/// </summary>
	public static void SetupFactory()
	{
		Helmet.s_resources = new PlunderResource<Helmet, HelmetData>(new PlunderResource<Helmet, HelmetData>.Factory(Helmet.Factory), HelmetData.RESOURCE_FOLDER);
		Plunder.AddFactory(typeof(Helmet), typeof(HelmetData), Helmet.s_resources);
	}

	static Helmet Factory(ScriptableObject data, PlunderSave save)
	{
		Helmet result = null;
		// Logs and returns null for missing data, for any other asset type and for save
		// subclasses, because exact types are compared.
		if(data == null){
			Debug.LogError("Helmet data missing");

		}else if(data.GetType() != typeof(HelmetData)){
			Debug.LogError("Helmet data mismatch: " + data.GetType().Name);

		}else if(save != null && save.GetType() != typeof(PlunderSave)){
			Debug.LogError("Helmet save mismatch: " + save.GetType().Name);

		}else{
			result = new Helmet();
			result.InitializeHelmet(data as HelmetData, save);
		}
		return result;
	}

	void InitializeHelmet(HelmetData data, PlunderSave save)
	{
		InitializeGadget(data.name, data.plunder, data.gadget, save);
		this.m_data = data;
		this.m_dataSlot = this.m_data;
	}

	public override PlunderSave GetSave()
	{
		// Only the type, asset name and degradation are stored; everything else comes back from
		// the asset when the helmet is rebuilt.
		PlunderSave save = new PlunderSave();
		save.type = this.GetType().Name;
		save.variant = this.m_data.name;
		save.degrade = this.degradation;
		return save;
	}

	#endregion Methods


	#region Overridables

	public override SlotInterface slotInterface
	{
		get
		{
			return this;
		}
	}

	protected override int fullGadgetCost
	{
		get
		{
			return ((SlotInterface)this).slotCost;
		}
	}

	string SlotInterface.name
	{
		get
		{
			return this.name;
		}
	}

	#endregion Overridables
}

}
