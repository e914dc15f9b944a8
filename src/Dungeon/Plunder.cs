/*
 * Defines plunder items, the registry of factories that create them, and the XML records that
 * persist them. Each concrete plunder class registers one factory under its own short class name
 * and under its data asset's short class name. GetByName and GetBySave look up by the type string,
 * GetByData by the asset's runtime class, and all three hand off to that factory. LoadAllData must
 * run after registration so the factories can load their assets. PlunderSave holds per-instance
 * state, ReadySave wraps an optional PlunderSave with an auto-use flag, and PlunderFolioSave keeps
 * only a slot key.
 */
using QuareVia;
using System;
using System.Collections.Generic;
using System.Xml;
using Dungeon;
using UnityEngine;

namespace Dungeon
{
  public class PlunderFolioSave
  {
    private const int SAVE_VERSION_LATEST = 1;

    public string key;

    /// <summary>
    /// Returns null and logs when the plunder or its slot interface is missing. Returns null
    /// without logging when the slot key is null, which is the case for potions because their key
    /// comes from PotionData.
    /// </summary>
    public static PlunderFolioSave Create( Plunder plunder )
    {
      PlunderFolioSave rv = null;
      if (plunder == null)
      {
        Debug.LogError( "PlunderFolioSave plunder missing" );
      }
      else if (plunder.slotInterface == null)
      {
        Debug.LogError( "PlunderFolioSave plunder slot missing: " + plunder.name );
      }
      else if (plunder.slotInterface.slotKey != null)
      {
        // good
        rv = new PlunderFolioSave();
        rv.key = plunder.slotInterface.slotKey;
      }
      return rv;
    }

    public XmlElement GetXml( XmlDocument xmlDoc )
    {
      // The element name is fixed as "plunder" because ParseXml rejects any other name.
      XmlElement xmlPlunder = xmlDoc.CreateElement( "plunder" );
      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "version", SAVE_VERSION_LATEST.ToString() );

      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "key", key );
      return xmlPlunder;
    }

    public static PlunderFolioSave ParseXml( XmlElement xmlPlunder )
    {
      PlunderFolioSave save = new PlunderFolioSave();
      if (xmlPlunder.Name != "plunder")
      {
        Debug.LogError( "PlunderFolioSave name mismatch: " + xmlPlunder.Name + "!=plunder" );
        return null;
      }

      int version;
      // Any version other than the current one is rejected, including older ones. A missing
      // attribute also fails here.
      if (XmlHelper.GetAttributeInt( xmlPlunder, "version", out version ) == false || version != SAVE_VERSION_LATEST)
      {
        Debug.LogError( "PlunderFindSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST );
        return null;
      }

      // The key is read straight into the field. A missing key fails the record silently with
      // null.
      if (XmlHelper.GetAttributeString( xmlPlunder, "key", out save.key ) == false) { return null; }

      return save;
    }
  }

  /// <summary>
  /// A flat record of per-instance state. Each plunder class fills only the fields it needs; Potion
  /// sets uses and Ring sets only type and variant. All fields are written regardless, so unset
  /// numbers go out as 0.
  /// </summary>
  public class PlunderSave
  {
    private const int SAVE_VERSION_LATEST = 1;

    public string type;
    public string variant;
    public int degrade;
    public int uses;
    public int silver;
    public int gold;
    public int ruby;

    /// <summary>
    /// The element name is passed in so the same record can sit under different tags. ParseXml must
    /// be given the same name to read it back.
    /// </summary>
    public XmlElement GetXml( XmlDocument xmlDoc, string name )
    {
      XmlElement xmlPlunder = xmlDoc.CreateElement( name );
      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "version", SAVE_VERSION_LATEST.ToString() );

      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "type", type );
      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "variant", variant );
      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "degrade", degrade.ToString() );
      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "uses", uses.ToString() );
      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "silver", silver.ToString() );
      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "gold", gold.ToString() );
      XmlHelper.SetAttribute( xmlDoc, xmlPlunder, "ruby", ruby.ToString() );
      return xmlPlunder;
    }

    public static PlunderSave ParseXml( XmlElement xmlPlunder, string name )
    {
      PlunderSave save = new PlunderSave();
      if (xmlPlunder.Name != name)
      {
        Debug.LogError( "PlunderSave name mismatch: " + xmlPlunder.Name + "!=" + name );
        return null;
      }

      int version;
      if (XmlHelper.GetAttributeInt( xmlPlunder, "version", out version ) == false || version != SAVE_VERSION_LATEST)
      {
        Debug.LogError( "PlunderSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST );
        return null;
      }

      // Every attribute is required. The first missing or unparsable one makes the whole record
      // null, with no log at this point.
      if (XmlHelper.GetAttributeString( xmlPlunder, "type", out save.type ) == false) { return null; }
      if (XmlHelper.GetAttributeString( xmlPlunder, "variant", out save.variant ) == false) { return null; }
      if (XmlHelper.GetAttributeInt( xmlPlunder, "degrade", out save.degrade ) == false) { return null; }
      if (XmlHelper.GetAttributeInt( xmlPlunder, "uses", out save.uses ) == false) { return null; }
      if (XmlHelper.GetAttributeInt( xmlPlunder, "silver", out save.silver ) == false) { return null; }
      if (XmlHelper.GetAttributeInt( xmlPlunder, "gold", out save.gold ) == false) { return null; }
      if (XmlHelper.GetAttributeInt( xmlPlunder, "ruby", out save.ruby ) == false) { return null; }

      return save;
    }
  }

  public class ReadySave
  {
    private const int SAVE_VERSION_LATEST = 1;
    public PlunderSave plunder;
    public bool autoUse;

    public XmlElement GetXml( XmlDocument xmlDoc, string name )
    {
      XmlElement xmlReady = xmlDoc.CreateElement( name );
      XmlHelper.SetAttribute( xmlDoc, xmlReady, "version", SAVE_VERSION_LATEST.ToString() );
      // The flag is written as bool.ToString text and read back through GetAttributeBoolean.
      XmlHelper.SetAttribute( xmlDoc, xmlReady, "auto", autoUse.ToString() );

      // A null plunder writes no child element, and ParseXml reads that absence back as null.
      if (plunder != null)
      {
        xmlReady.AppendChild( plunder.GetXml( xmlDoc, "plunder" ) );
      }

      return xmlReady;
    }

    public static ReadySave ParseXml( XmlElement xmlReady, string name )
    {
      ReadySave save = new ReadySave();
      if (xmlReady.Name != name)
      {
        Debug.LogError( "ReadySave name mismatch: " + xmlReady.Name + "!=" + name );
        return null;
      }

      int version;
      if (XmlHelper.GetAttributeInt( xmlReady, "version", out version ) == false || version != SAVE_VERSION_LATEST)
      {
        Debug.LogError( "ReadySave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST );
        return null;
      }

      if (XmlHelper.GetAttributeBoolean( xmlReady, "auto", out save.autoUse ) == false) { return null; }

      XmlElement xmlPlunder;
      // A child that exists but fails to parse also leaves plunder null, while the ReadySave
      // itself is still returned.
      if (XmlHelper.GetElement( xmlReady, "plunder", out xmlPlunder ) == true)
        save.plunder = PlunderSave.ParseXml( xmlPlunder, "plunder" );
      else
        save.plunder = null;

      return save;
    }
  }

  public abstract class Plunder
  {
    /// <summary>
    /// Keeps registration order for LoadAllData. The two dictionaries below index the same factory
    /// objects by plunder class name and by data class name.
    /// </summary>
    private static List<PlunderFactory> s_factories = new List<PlunderFactory>();
    private static Dictionary<string, PlunderFactory> s_factoryByType = new Dictionary<string, PlunderFactory>();
    private static Dictionary<string, PlunderFactory> s_factoryByData = new Dictionary<string, PlunderFactory>();

    private string m_name;
    private PlunderData m_data;

    public string name { get { return m_name; } }
    public virtual Sprite uiSprite { get { return m_data.uiSprite; } }
    public virtual bool unusable { get { return false; } }
    public abstract SlotInterface slotInterface { get; }

    /// <summary>
    /// Rejects and logs, adding nothing, when any argument is null or either name is already taken.
    /// This keeps each name mapped to exactly one factory. Keys are Type.Name without the
    /// namespace, so same-named classes in different namespaces collide.
    /// </summary>
    protected static void AddFactory( Type type, Type dataType, PlunderFactory factory )
    {
      if (type == null)
      {
        Debug.LogError( "Plunder factory type null" );
      }
      else if (dataType == null)
      {
        Debug.LogError( "Plunder factory data type null: " + type.Name );
      }
      else if (factory == null)
      {
        Debug.LogError( "Plunder factory null: " + type.Name );
      }
      else if (s_factoryByType.ContainsKey( type.Name ) == true)
      {
        Debug.LogError( "Plunder factory type exists: " + type.Name );
      }
      else if (s_factoryByData.ContainsKey( dataType.Name ) == true)
      {
        Debug.LogError( "Plunder factory data type exists: " + dataType.Name );
      }
      else
      {
        s_factories.Add( factory );
        s_factoryByType.Add( type.Name, factory );
        s_factoryByData.Add( dataType.Name, factory );
      }
    }

    protected void InitializePlunder( string name, PlunderData data )
    {
      // A null name falls back to "Plunder", so name is never null after initialization.
      m_name = (name != null) ? name : "Plunder";
      m_data = data;
    }

    public static void LoadAllData()
    {
      // Called before any factory is registered, this only logs an error.
      if (s_factoryByType.Count > 0)
      {
        foreach (var factory in s_factories) factory.LoadData();
      }
      else
      {
        Debug.LogError( "Plunder factories empty" );
      }
    }

    public static Plunder GetByName( string type, string variant )
    {
      if (string.IsNullOrEmpty( type ))
      {
        Debug.LogError( "Plunder get type empty" );
      }
      else if (s_factoryByType.ContainsKey( type ) == false)
      {
        Debug.LogError( "Plunder get type missing: " + type );
      }
      else
      {
        // The type string is the plunder's short class name, the same value that the Potion and
        // Ring GetSave methods write.
        return s_factoryByType[type].GetByName( variant );
      }
      return null;
    }

    public static Plunder GetByData( ScriptableObject data )
    {
      if (data == null)
      {
        Debug.LogError( "Plunder get data missing" );
      }
      else if (s_factoryByData.ContainsKey( data.GetType().Name ) == false)
      {
        Debug.LogError( "Plunder get data type missing: " + data.GetType().Name );
      }
      else
      {
        return s_factoryByData[data.GetType().Name].GetByData( data );
      }
      return null;
    }

    public static Plunder GetBySave( PlunderSave save )
    {
      if (save == null)
      {
        Debug.LogError( "Plunder get save missing" );
      }
      else if (s_factoryByType.ContainsKey( save.type ) == false)
      {
        Debug.LogError( "Plunder get save type missing: " + save.type );
      }
      else
      {
        return s_factoryByType[save.type].GetBySave( save );
      }
      return null;
    }

    public abstract PlunderSave GetSave();

    /// <summary>
    /// Returns null when there is no sprite. Otherwise it takes a pooled instance keyed by the
    /// sprite's name under the parent and sets it to the dialog layer.
    /// </summary>
    public SpriteCache CreateSprite( ContainerCache parent )
    {
      var sprite = uiSprite;
      if (sprite != null)
      {
        var instance = SpriteCache.SpritePool.TakeFrom( sprite.name, parent );
        instance.Set( sprite, SpriteTile.Tile.defaultMaterial, Color.white, "Drop", (int)SpriteTile.Layer.DIALOG );
        return instance;
      }
      return null;
    }

    public virtual bool IsExactDuplicate( Plunder plunder )
    {
      // By default two items are exact duplicates when they share a concrete class and a name.
      // Potion overrides this with a looser test.
      return (plunder != null && plunder.GetType() == GetType() && plunder.name == name);
    }

    public virtual bool UpgradeCondition( Plunder plunder )
    {
      return false;
    }

    public abstract void AccumulateTraits( Attributes traits );

    public virtual bool ProcessTurn()
    {
      return false;
    }
  }

  [Serializable]
  public class PlunderData
  {
    public const string RESOURCE_ROOT = "Dungeon/Plunders/";

    [SerializeField]
    [Header( "Plunder" )]
    private SlotData.Kind m_slot;

    [SerializeField]
    private bool m_scarce;

    [SerializeField]
    private string m_displayName;

    [SerializeField]
    private Sprite m_uiSprite;

    [SerializeField]
    private int m_baseCost;

    public SlotData.Kind slot { get { return m_slot; } }
    public bool scarce { get { return m_scarce; } }
    public Sprite uiSprite { get { return m_uiSprite; } }
    public int baseCost { get { return m_baseCost; } }

    public string GetDisplayName( BoostData boost )
    {
      if (boost == null)
      {
        return m_displayName;
      }
      else
      {
        // With bonus 2, prefix "Sharp", name "Blade" and suffix "of Frost", the result is "+2
        // Sharp Blade of Frost". An empty prefix or suffix still leaves its separating spaces.
        return "+" + boost.bonus + " " + boost.displayPrefix + " " + m_displayName + " " + boost.displaySuffix;
      }
    }

    /// <summary>
    /// The cost is the base cost multiplied by the boost scale once per bonus point. For example,
    /// base 10, scale 3 and bonus 2 gives 10, then 30, then 90. A null boost, or a bonus of zero or
    /// less, leaves the base cost.
    /// </summary>
    public int GetBoostCost( BoostData boost )
    {
      int value = m_baseCost;
      if (boost != null)
      {
        var step = Master.instance.boostCostScale;
        for (int i = 0; i < boost.bonus; i++)
        {
          value *= step;
        }
      }
      return value;
    }
  }
}
