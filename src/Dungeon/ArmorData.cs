/*
 * Serialized asset describing one armor kind, loaded from RESOURCE_FOLDER, that also serves as the
 * SlotInterface entry for an armor not yet owned, as ArmorList returns it; its slot answers come
 * from the plunder data and the gadget boost.
 */
using UnityEngine;
using System.Collections.Generic;

using BipedArmor = SpriteTile.BipedArmor;

namespace Dungeon
{
	public class ArmorData : ScriptableObject, SlotInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Armors";

		[SerializeField]
		private PlunderData m_plunder;
		[SerializeField]
		private GadgetData m_gadget;

		[Header("Biped")]
		[SerializeField]
		private BipedArmor m_sprites;

		SlotData.Kind SlotInterface.slot { get { return m_plunder.slot; } }
		/// <summary>
		/// Key joins type and asset name, so an asset named Leather gives "ArmorData:Leather".
		/// </summary>
		string SlotInterface.slotKey { get { return GetType().Name + ":" + name; } }
		bool SlotInterface.slotScarce { get { return m_plunder.scarce; } }
		int SlotInterface.slotCost { get { return m_plunder.GetBoostCost(m_gadget.boost); } }
		string SlotInterface.slotDisplayName { get { return m_plunder.GetDisplayName(m_gadget.boost); } }

		bool SlotInterface.IsSlotAvailable(int level)
		{
			return true;
		}

		SlotDisplay SlotInterface.GetSlotDisplay(int level)
		{
			// Rate shows the boost bonus with a plus sign, for example "+2" for a bonus of 2, and
			// is empty when there is no boost.
			return new SlotDisplay()
			{
				icon = m_plunder.uiSprite,
				material = m_gadget.aspectData.aspectAnim.uiMaterial,
				fill = 1.0f,
				aspect = null,
				rate = (m_gadget.boost != null ? ("+" + m_gadget.boost.bonus) : string.Empty)
			};
		}

		string SlotInterface.GetSlotDetail(int level, Attributes attributes)
		{
			SlotDetail slotDetail = new SlotDetail(m_plunder, m_gadget.boost);
			// A full condition of 100 is used, since the asset holds no condition value of its
			// own.
			slotDetail.SetGadget(m_gadget, null, 100);
			slotDetail.SetResistance(m_gadget.boost);

			return slotDetail.text;
		}

		List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
		{
			return m_gadget.GetBaseValues(null);
		}

		public PlunderData plunder { get { return m_plunder; } }
		public GadgetData gadget { get { return m_gadget; } }
		public BipedArmor sprites { get { return m_sprites; } }
		string SlotInterface.name { get { return this.name; } }
	}
}
