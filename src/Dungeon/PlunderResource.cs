/*
 * A generic factory that loads every asset of one data class from a Resources folder and builds
 * plunder instances from them through a supplied delegate. Assets are indexed by asset name, and
 * that name is the variant string used in lookups and saves. GetByName and GetBySave resolve a
 * variant to its asset before calling the delegate. GetByData passes the given asset straight
 * through with a null save. No variant can be found until LoadData has run.
 */
using QuareVia;
using System;
using System.Collections.Generic;
using Dungeon;
using UnityEngine;

namespace Dungeon
{
  public class PlunderResource<T, D> : PlunderFactory where T : Plunder where D : ScriptableObject
  {
    /// <summary>
    /// Receives the data asset and a save. A null save means a fresh item, and a non-null save
    /// means state to restore.
    /// </summary>
    public delegate T Factory( ScriptableObject data, PlunderSave save );

    private string m_resourcePath;
    private Factory m_factory;
    private Dictionary<string, D> m_dataByName = new Dictionary<string, D>();

    /// <summary>
    /// Bad arguments are only logged. The instance is still built, and later calls on it log errors
    /// as well.
    /// </summary>
    public PlunderResource( Factory factory, string path )
    {
      m_resourcePath = path;
      m_factory = factory;
      if (string.IsNullOrEmpty( m_resourcePath ))
      {
        Debug.LogError( typeof(T).Name + " resource path missing" );
      }
      if (m_factory == null)
      {
        Debug.LogError( typeof(T).Name + " resource factory missing" );
      }
    }

    public void LoadData()
    {
      if (string.IsNullOrEmpty( m_resourcePath ) == false)
      {
        var dataArray = Resources.LoadAll<D>( m_resourcePath );
        foreach (var data in dataArray)
        {
          // Dictionary.Add throws on a repeated key. Two assets with the same name under the path
          // throw here, and so does a second call to LoadData.
          m_dataByName.Add( data.name, data );
        }
        if (m_dataByName.Count < 1)
        {
          Debug.LogError( typeof(T).Name + " no resource at: " + m_resourcePath );
        }
      }
      else
      {
        Debug.LogError( typeof(T).Name + " resource path missing" );
      }
    }

    public Plunder GetByName( string variant )
    {
      if (string.IsNullOrEmpty( variant ))
      {
        Debug.LogError( typeof(T).Name + " resource variant empty" );
      }
      else if (m_dataByName.ContainsKey( variant ) == false)
      {
        Debug.LogError( typeof(T).Name + " resource missing: " + variant );
      }
      else
      {
        return GetByData( m_dataByName[variant] );
      }
      return null;
    }

    /// <summary>
    /// The asset's class is not checked here. That check is left to the delegate, as the Potion and
    /// Ring factories do it.
    /// </summary>
    public Plunder GetByData( ScriptableObject data )
    {
      if (data == null)
      {
        Debug.LogError( typeof(T).Name + " resource data missing" );
      }
      else if (m_factory == null)
      {
        Debug.LogError( typeof(T).Name + " resource factory missing" );
      }
      else
      {
        return m_factory( data, null );
      }
      return null;
    }

    public Plunder GetBySave( PlunderSave save )
    {
      if (save == null)
      {
        Debug.LogError( typeof(T).Name + " resource save missing" );
      }
      else if (m_factory == null)
      {
        Debug.LogError( typeof(T).Name + " resource factory missing" );
      }
      else if (string.IsNullOrEmpty( save.type ))
      {
        Debug.LogError( typeof(T).Name + " resource save type empty" );
      }
      else if (save.type != typeof(T).Name)
      {
        Debug.LogError( typeof(T).Name + " resource save type mismatch: " + save.type );
      }
      else if (string.IsNullOrEmpty( save.variant ))
      {
        Debug.LogError( typeof(T).Name + " resource save variant empty" );
      }
      else if (m_dataByName.ContainsKey( save.variant ) == false)
      {
        Debug.LogError( typeof(T).Name + " resource save variant missing: " + save.variant );
      }
      else
      {
        // Passing the save lets the delegate restore per-instance state, such as a potion's use
        // count.
        return m_factory( m_dataByName[save.variant], save );
      }
      return null;
    }
  }
}
