/*
 * Equipped boot, built from a BootData asset by a factory that is registered with Plunder. Most
 * SlotInterface members forward to the asset through m_dataSlot, so name, cost and availability
 * come from the asset. GetSlotDetail is rebuilt here so that it shows this item's current
 * condition instead of the asset's fixed 100. Gadget keeps the wear, and GetSave writes it back
 * together with the asset name.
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
public class Boot : Gadget, SlotInterface
{
	#region Constructors

	static PlunderResource<Boot, BootData> s_resources = null;

	private BootData m_data;
	/// <summary>
	/// The same object as m_data, viewed through SlotInterface. BootData implements that interface
	/// explicitly, so its members can be reached only through an interface reference.
	/// </summary>
	private SlotInterface m_dataSlot;

	private Boot()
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
		return m_dataSlot.IsSlotAvailable(level);
	}

	SlotDisplay SlotInterface.GetSlotDisplay(int level)
	{
		return m_dataSlot.GetSlotDisplay(level);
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
		return m_dataSlot.GetSlotValues(level, attributes);
	}

	#endregion SlotInterface


	#region Properties/Indexers

	public BipedBoot bipedSprites
	{
		get
		{
			return m_data.sprites;
		}
	}

	public AudioClip stepAudio
	{
		get
		{
			return this.m_data.stepAudio;
		}
	}

	#endregion Properties/Indexers


	#region Methods

	/// <summary>
	/// Factory is private, so boots can be created from data or saves only after this registration
	/// has run.
	/// </summary>
	public static void SetupFactory()
	{
		Boot.s_resources = new PlunderResource<Boot, BootData>(new PlunderResource<Boot, BootData>.Factory(Boot.Factory), BootData.RESOURCE_FOLDER);
		Plunder.AddFactory(typeof(Boot), typeof(BootData), Boot.s_resources);
	}

	static Boot Factory(ScriptableObject data, PlunderSave save)
	{
		Boot result = null;
		// Logs and returns null for missing data, for any other asset type and for save
		// subclasses; the checks compare exact types, so subclasses fail as well.
		if(data == null){
			Debug.LogError("Boot data missing");

		}else if(data.GetType() != typeof(BootData)){
			Debug.LogError("Boot data mismatch: " + data.GetType().Name);

		}else if(save != null && save.GetType() != typeof(PlunderSave)){
			Debug.LogError("Boot save mismatch: " + save.GetType().Name);

		}else{
			result = new Boot();
			result.InitializeBoot(data as BootData, save);
		}
		return result;
	}

	void InitializeBoot(BootData data, PlunderSave save)
	{
		InitializeGadget(data.name, data.plunder, data.gadget, save);
		this.m_data = data;
		this.m_dataSlot = this.m_data;
	}

	public override PlunderSave GetSave()
	{
		// Only the type, asset name and degradation are stored; everything else is read back from
		// the asset.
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
