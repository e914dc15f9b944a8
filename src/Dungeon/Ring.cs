/*
 * A ring is a Gadget-based plunder backed by a RingData asset. The ring itself keeps nothing
 * beyond that asset. SetupFactory registers the class, and the private factory checks the asset
 * and save before building. Slot queries forward to RingData, which derives the key, cost and
 * display name from the asset and its gadget boost.
 */
using System;
using System.Collections.Generic;
using QuareVia;
using UnityEngine;

namespace Dungeon
{
  public class Ring : Gadget, SlotInterface
  {
    private static PlunderResource<Ring, RingData> s_resources;
    private RingData m_data;
    private SlotInterface m_dataSlot;

    public static void SetupFactory()
    {
      s_resources = new PlunderResource<Ring, RingData>( Factory, RingData.RESOURCE_FOLDER );
      Plunder.AddFactory( typeof(Ring), typeof(RingData), s_resources );
    }

    private static Ring Factory( ScriptableObject data, PlunderSave save )
    {
      Ring rv = null;

      if (data == null) { Debug.LogError( "Ring data missing" ); }
      else if (data.GetType() != typeof(RingData)) { Debug.LogError( "Ring data mismatch: " + data.GetType().Name ); }

      else if (save != null && save.GetType() != typeof(PlunderSave)) { Debug.LogError( "Ring save mismatch: " + save.GetType().Name ); }

      else
      {
        rv = new Ring();
        rv.InitializeRing( data as RingData, save );
      }
      return rv;
    }

    private Ring()
    {
    }

    private void InitializeRing( RingData data, PlunderSave save )
    {
      // The save goes only to the gadget initializer; Ring reads nothing from it directly.
      InitializeGadget( data.name, data.plunder, data.gadget, save );

      m_data = data;
      m_dataSlot = m_data;
    }

    /// <summary>
    /// Only type and variant are set, so every other PlunderSave field is written as its default.
    /// </summary>
    public override PlunderSave GetSave()
    {
      return new PlunderSave
      {
        type = GetType().Name,
        variant = m_data.name
      };
    }

    /// <summary>
    /// A public property, so it implements SlotInterface.slot implicitly, while the other slot
    /// members are explicit.
    /// </summary>
    public SlotData.Kind slot { get { return m_dataSlot.slot; } }

    public override SlotInterface slotInterface { get { return this; } }

    string SlotInterface.slotKey { get { return m_dataSlot.slotKey; } }

    bool SlotInterface.slotScarce { get { return m_dataSlot.slotScarce; } }

    int SlotInterface.slotCost { get { return m_dataSlot.slotCost; } }

    string SlotInterface.slotDisplayName { get { return m_dataSlot.slotDisplayName; } }

    bool SlotInterface.IsSlotAvailable( int level )
    {
      return m_dataSlot.IsSlotAvailable( level );
    }

    SlotDisplay SlotInterface.GetSlotDisplay( int level )
    {
      return m_dataSlot.GetSlotDisplay( level );
    }

    string SlotInterface.GetSlotDetail( int level, Attributes attributes )
    {
      return m_dataSlot.GetSlotDetail( level, attributes );
    }

    List<SlotValueData> SlotInterface.GetSlotValues( int level, Attributes attributes )
    {
      return m_dataSlot.GetSlotValues( level, attributes );
    }

    string SlotInterface.name { get { return name; } }
  }

  public class RingData : ScriptableObject, SlotInterface
  {
    public const string RESOURCE_FOLDER = PlunderData.RESOURCE_ROOT + "Rings";

    [SerializeField]
    private PlunderData m_plunder;

    [SerializeField]
    private GadgetData m_gadget;

    public PlunderData plunder { get { return m_plunder; } }
    public GadgetData gadget { get { return m_gadget; } }

    SlotData.Kind SlotInterface.slot { get { return m_plunder.slot; } }

    /// <summary>
    /// A key is the data class name and asset name joined by a colon, for example
    /// "RingData:MyRing". It is never null, so rings do get folio saves.
    /// </summary>
    string SlotInterface.slotKey { get { return this.GetType().Name + ":" + base.name; } }

    bool SlotInterface.slotScarce { get { return m_plunder.scarce; } }

    /// <summary>
    /// Scaled by the gadget boost through GetBoostCost. A null boost leaves the base cost.
    /// </summary>
    int SlotInterface.slotCost { get { return m_plunder.GetBoostCost( m_gadget.boost ); } }

    string SlotInterface.slotDisplayName { get { return m_plunder.GetDisplayName( m_gadget.boost ); } }

    bool SlotInterface.IsSlotAvailable( int level )
    {
      return true; // always available
    }

    SlotDisplay SlotInterface.GetSlotDisplay( int level )
    {
      return new SlotDisplay
      {
        icon = m_plunder.uiSprite,
        material = m_gadget.aspectData.aspectAnim.uiMaterial,
        fill = 1f,
        aspect = null,
        rate = (m_gadget.boost != null) ? "+" + m_gadget.boost.bonus : String.Empty
      };
    }

    string SlotInterface.GetSlotDetail( int level, Attributes attributes )
    {
      SlotDetail detail = new SlotDetail( m_plunder, m_gadget.boost );
      detail.SetGadget( m_gadget, null, 0 );
      detail.SetResistance( m_gadget.boost );
      return detail.text;
    }

    List<SlotValueData> SlotInterface.GetSlotValues( int level, Attributes attributes )
    {
      // Rings list no slot values. A new empty list is returned on each call.
      return new List<SlotValueData>();
    }

    string SlotInterface.name { get { return base.name; } }
  }
}
