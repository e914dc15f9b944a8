/*
 * Serialized boot asset that acts both as the template for a Boot and as an entry that slot lists
 * can offer directly. Its explicit SlotInterface implementation builds each value from the plunder
 * and gadget data. The gadget's boost is folded into the cost, the display name and the "+bonus"
 * rate text.
 */
using FunSound;
using QuareVia;
using WP8Native;
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
/// Boot plunder data.
/// </summary>
public class BootData : ScriptableObject, SlotInterface
{
	public const string RESOURCE_FOLDER = "Dungeon/Plunders/Boots";


	#region Constructors

	[SerializeField]
	PlunderData m_plunder;

	[SerializeField]
	GadgetData m_gadget;


	[SerializeField, HeaderAttribute("Biped")]
	BipedBoot m_sprites;


	[SerializeField, HeaderAttribute("Audio")]
	AudioClip m_stepClip;

	#endregion Constructors


	#region SlotInterface

	SlotData.Kind SlotInterface.slot
	{
		get
		{
			return this.m_plunder.slot;
		}
	}

	string SlotInterface.slotKey
	{
		get
		{
			// The key joins the type name and the asset name with a colon, for example "BootData:"
			// followed by the asset name.
			return this.GetType().Name + ":" + this.name;
		}
	}

	bool SlotInterface.slotScarce
	{
		get
		{
			return this.m_plunder.scarce;
		}
	}

	int SlotInterface.slotCost
	{
		get
		{
			return this.m_plunder.GetBoostCost(this.m_gadget.boost);
		}
	}

	string SlotInterface.slotDisplayName
	{
		get
		{
			return this.m_plunder.GetDisplayName(this.m_gadget.boost);
		}
	}

	bool SlotInterface.IsSlotAvailable(int level)
	{
		return true;
	}

	SlotDisplay SlotInterface.GetSlotDisplay(int level)
	{
		// Reads aspectData.aspectAnim without null checks, so the asset must have both set. The
		// rate is empty when there is no boost.
		return new SlotDisplay{
			icon = this.m_plunder.uiSprite,
			material = this.m_gadget.aspectData.aspectAnim.uiMaterial,
			fill = 1.0f,
			aspect = null,
			rate = this.m_gadget.boost != null ? "+" + this.m_gadget.boost.bonus : string.Empty};
	}

	string SlotInterface.GetSlotDetail(int level, Attributes attributes)
	{
		SlotDetail detail = new SlotDetail(this.m_plunder, this.m_gadget.boost);
		// An asset has no wear, so it always shows a condition of 100.
		detail.SetGadget(this.m_gadget, null, 100);
		detail.SetResistance(this.m_gadget.boost);
		return detail.text;
	}

	List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
	{
		// GadgetData.GetBaseValues adds the boost tunes into the shown numbers.
		return this.m_gadget.GetBaseValues(null);
	}

	#endregion SlotInterface


	#region Properties/Indexers

	public PlunderData plunder
	{
		get
		{
			return this.m_plunder;
		}
	}

	public GadgetData gadget
	{
		get
		{
			return this.m_gadget;
		}
	}

	public BipedBoot sprites
	{
		get
		{
			return this.m_sprites;
		}
	}

	public AudioClip stepAudio
	{
		get
		{
			return this.m_stepClip;
		}
	}

	string SlotInterface.name
	{
		get
		{
			return this.name;
		}
	}

	#endregion Properties/Indexers
}

}
