/*
 * A potion is a stackable plunder whose only per-instance state is a use count. The count is
 * restored from a save or taken from the asset's base uses. SetupFactory registers the class, and
 * instances are made only through the private factory. Potion answers slot queries itself,
 * forwarding most of them to its PotionData, but it scales cost by player level and use count and
 * shows the current count. Any two potions count as exact duplicates, so callers can merge them
 * with Add.
 */
using System.Collections.Generic;
using QuareVia;
using Dungeon;
using UnityEngine;

namespace Dungeon
{
  public class Potion : Plunder, SlotInterface
  {
    public const int USES_MAX = 20;

    private static PlunderResource<Potion, PotionData> s_resources;

    private PotionData m_data;
    private SlotInterface m_dataSlot;
    private int m_uses;

    public int uses { get { return m_uses; } }

    public static void SetupFactory()
    {
      // The path equals PotionData.RESOURCE_FOLDER.
      s_resources = new PlunderResource<Potion, PotionData>( Factory, PlunderData.RESOURCE_ROOT + "Potions" );
      Plunder.AddFactory( typeof(Potion), typeof(PotionData), s_resources );
    }

    private static Potion Factory( ScriptableObject data, PlunderSave save )
    {
      Potion rv = null;

      if (data == null) { Debug.LogError( "Potion data missing" ); }
      else if (data.GetType() != typeof(PotionData)) { Debug.LogError( "Potion data mismatch: " + data.GetType().Name ); }

      else if (save != null && save.GetType() != typeof(PlunderSave)) { Debug.LogError( "Potion save mismatch: " + save.GetType().Name ); }

      else
      {
        rv = new Potion();
        rv.InitializePotion( data as PotionData, save );
      }
      return rv;
    }

    private Potion()
    {
    }

    private void InitializePotion( PotionData data, PlunderSave save )
    {
      // The plunder's name is the asset name, which is also the variant stored in saves.
      InitializePlunder( data.name, data.plunder );
      m_data = data;
      m_dataSlot = m_data;

      if (save != null)
      {
        m_uses = save.uses;
      }
      else
      {
        m_uses = m_data.baseUses;
      }
    }

    /// <summary>
    /// Only type, variant and uses are set, so the other PlunderSave fields are written as 0 or
    /// null.
    /// </summary>
    public override PlunderSave GetSave()
    {
      return new PlunderSave
      {
        type = GetType().Name,
        variant = m_data.name,
        uses = m_uses
      };
    }

    public override SlotInterface slotInterface { get { return this; } }

    public override void AccumulateTraits( Attributes traits )
    {
    }

    /// <summary>
    /// Ignores the variant, so any potion matches any other whatever asset backs it.
    /// </summary>
    public override bool IsExactDuplicate( Plunder plunder )
    {
      return (plunder is Potion);
    }

    /// <summary>
    /// Adds the other potion's uses to this one and leaves the other potion's count unchanged.
    /// </summary>
    public void Add( Potion potion )
    {
      Add( potion.uses );
    }

    public void Add( int uses )
    {
      m_uses += uses;
    }

    SlotData.Kind SlotInterface.slot { get { return m_dataSlot.slot; } }

    string SlotInterface.slotKey { get { return m_dataSlot.slotKey; } }

    bool SlotInterface.slotScarce { get { return m_dataSlot.slotScarce; } }

    /// <summary>
    /// For example, a base cost of 5 at player level 3 with 4 uses gives 5 + 15 = 20, then 20 × 4 =
    /// 80. With no player save the result is 5 × 4 = 20. Zero uses makes the cost 0.
    /// </summary>
    int SlotInterface.slotCost
    {
      get
      {
        var save = Master.instance.GetPlayerSave();
        var value = m_dataSlot.slotCost;
        if (save != null)
        {
          var level = save.CalculateLevel();
          value += (m_dataSlot.slotCost * level);
        }
        return value * m_uses;
      }
    }

    string SlotInterface.slotDisplayName { get { return m_dataSlot.slotDisplayName; } }

    bool SlotInterface.IsSlotAvailable( int level )
    {
      return m_dataSlot.IsSlotAvailable( level );
    }

    SlotDisplay SlotInterface.GetSlotDisplay( int level )
    {
      var display = m_dataSlot.GetSlotDisplay( level );
      // Replaces the "#baseUses" label set by PotionData with the current count.
      display.rate = "#" + m_uses;
      return display;
    }

    string SlotInterface.GetSlotDetail( int level, Attributes attributes )
    {
      SlotDetail detail = new SlotDetail( m_data.plunder.GetDisplayName( null ) );
      // The heal cost here uses the level argument, base × (level + 1), and not the player-save
      // level and uses that slotCost applies.
      detail.SetHeal( m_uses, m_dataSlot.slotCost * (level + 1) );
      return detail.text;
    }

    List<SlotValueData> SlotInterface.GetSlotValues( int level, Attributes attributes )
    {
      return m_dataSlot.GetSlotValues( level, attributes );
    }

    string SlotInterface.name { get { return name; } }
  }

  /// <summary>
  /// The asset behind a potion variant. Its slot answers are static, taken from the embedded
  /// PlunderData and the base use count.
  /// </summary>
  public class PotionData : ScriptableObject, SlotInterface
  {
    public const string RESOURCE_FOLDER = PlunderData.RESOURCE_ROOT + "Potions";

    [SerializeField]
    private PlunderData m_plunder;

    [SerializeField]
    [Header( "Usage" )]
    private Sprite m_healIcon;

    [SerializeField]
    private int m_baseUses;

    public PlunderData plunder { get { return m_plunder; } }
    public int baseUses { get { return m_baseUses; } }

    SlotData.Kind SlotInterface.slot { get { return m_plunder.slot; } }

    /// <summary>
    /// Because this key is null, PlunderFolioSave.Create gives null for potions.
    /// </summary>
    string SlotInterface.slotKey { get { return null; } }

    bool SlotInterface.slotScarce { get { return m_plunder.scarce; } }

    int SlotInterface.slotCost { get { return m_plunder.baseCost; } }

    string SlotInterface.slotDisplayName { get { return m_plunder.GetDisplayName( null ); } }

    bool SlotInterface.IsSlotAvailable( int level )
    {
      return true;
    }

    SlotDisplay SlotInterface.GetSlotDisplay( int level )
    {
      return new SlotDisplay
      {
        icon = m_plunder.uiSprite,
        material = Master.instance.uiMaterial,
        fill = 1f,
        aspect = null,
        rate = "#"+m_baseUses
      };
    }

    string SlotInterface.GetSlotDetail( int level, Attributes attributes )
    {
      SlotDetail detail = new SlotDetail( m_plunder.GetDisplayName( null ) );
      // The cast is needed to reach the explicit interface member, and it yields the unscaled base
      // cost.
      detail.SetHeal( m_baseUses, ((SlotInterface)this).slotCost );
      return detail.text;
    }

    List<SlotValueData> SlotInterface.GetSlotValues( int level, Attributes attributes )
    {
      List<SlotValueData> list = new List<SlotValueData>();
      list.Add( new SlotValueData( m_healIcon, string.Empty ) );
      return list;
    }

    string SlotInterface.name { get { return base.name; } }
  }
}
