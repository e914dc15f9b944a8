/*
 * Runtime armor item built from an ArmorData asset: SetupFactory registers Factory with Plunder,
 * Factory checks the asset and save types and builds the Armor, and InitializeArmor passes the
 * asset's name, plunder and gadget data to the gadget base. Its SlotInterface members forward to
 * the asset, except GetSlotDetail, which uses this item's condition. GetSave stores the type name,
 * the asset name and the degradation.
 */
using UnityEngine;
using System.Collections.Generic;
using QuareVia;

using BipedArmor = SpriteTile.BipedArmor;

namespace Dungeon
{
	public class Armor : Gadget, SlotInterface
	{
		// PLUNDER
		private static PlunderResource<Armor, ArmorData> s_resources;


		private ArmorData m_data;
		/// <summary>
		/// Same object as m_data, held as SlotInterface because ArmorData implements that interface
		/// explicitly, so its slot members are only reachable through this reference.
		/// </summary>
		private SlotInterface m_dataSlot;

		private Armor() { }
		SlotData.Kind SlotInterface.slot { get { return m_dataSlot.slot; } }
		string SlotInterface.slotKey { get { return m_dataSlot.slotKey; } }
		bool SlotInterface.slotScarce { get { return m_dataSlot.slotScarce; } }
		int SlotInterface.slotCost { get { return m_dataSlot.slotCost; } }
		string SlotInterface.slotDisplayName { get { return m_dataSlot.slotDisplayName; } }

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
			SlotDetail slotDetail = new SlotDetail(m_data.plunder, m_data.gadget.boost);

			// Passes the inherited condition value where ArmorData passes a fixed 100.
			slotDetail.SetGadget(m_data.gadget, null, condition);
			slotDetail.SetResistance(m_data.gadget.boost);

			return slotDetail.text;
		}

		List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
		{
			return m_dataSlot.GetSlotValues(level, attributes);
		}

		public BipedArmor bipedSprites { get { return m_data.sprites; } }

		public static void SetupFactory()
		{
			s_resources = new PlunderResource<Armor, ArmorData>(Factory, ArmorData.RESOURCE_FOLDER);
			Plunder.AddFactory(typeof(Armor), typeof(ArmorData), s_resources);
		}

		private static Armor Factory(ScriptableObject data, PlunderSave save)
		{
			Armor plunder = null;

			// Type checks are exact, so a subclass of ArmorData or PlunderSave is rejected, while
			// a null save is accepted and passed on. Any failure logs and returns null.
			if (data == null)
				Debug.LogError("Armor data missing");
			else if (data.GetType() != typeof(ArmorData))
				Debug.LogError("Armor data mismatch: " + data.GetType().Name);
			else if (save != null && (save.GetType() != typeof(PlunderSave)))
				Debug.LogError("Armor save mismatch: " + save.GetType().Name);
			else
			{
				plunder = new Armor();
				plunder.InitializeArmor(data as ArmorData, save);
			}

			return plunder;
		}

		private void InitializeArmor(ArmorData data, PlunderSave save)
		{
			InitializeGadget(data.name, data.plunder, data.gadget, save);

			m_data = data;
			m_dataSlot = m_data;
		}

		public override PlunderSave GetSave()
		{
			var save = new PlunderSave();
			save.type = GetType().Name;
			save.variant = m_data.name;
			save.degrade = degradation;

			return save;
		}

		public override SlotInterface slotInterface { get { return this; } }
		protected override int fullGadgetCost { get { return ((SlotInterface)this).slotCost; } }
		string SlotInterface.name { get { return this.name; } }
	}
}
