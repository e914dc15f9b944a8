/*
 * Builds lookup tables at start-up that map a cost tier to plunder assets, and serves random picks
 * from them. Start walks each configured list and asks it for its slot items. It maps each item's
 * cost to a tier through the caps list and files the item under all items, and also under common
 * items when it is not scarce. Only after both tables are filled does the component become the
 * static instance. Until then GetRandomPlunder logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
  public class LevelPlunder : MonoBehaviour
  {
    public enum Include { COMMON, SCARCE }

    [Header( "Levels" )]
    [SerializeField]
    private List<int> m_valueCap;

    [SerializeField]
    [Header( "Plunder" )]
    private List<ScriptableObject> m_lists;

    private static LevelPlunder s_instance;
    /// <summary>
    /// Every accepted item keyed by tier, scarce or not. This is the table read for Include.SCARCE
    /// requests.
    /// </summary>
    private Dictionary<int, List<ScriptableObject>> m_allPlunder = new Dictionary<int, List<ScriptableObject>>();
    /// <summary>
    /// Only the non-scarce items from m_allPlunder, keyed by the same tiers. This is the table read
    /// for Include.COMMON requests.
    /// </summary>
    private Dictionary<int, List<ScriptableObject>> m_commonPlunder = new Dictionary<int, List<ScriptableObject>>();

    public static bool initialized { get { return s_instance != null; } }

    private void Start()
    {
      // Keeps this object across scene loads so the tables stay reachable through s_instance.
      DontDestroyOnLoad( this );
      foreach (var item in m_lists)
      {
        if (item is SlotListInterface)
        {
          var list = (item as SlotListInterface);
          var slots = list.GetListItems( null );
          foreach (var slot in slots)
          {
            var itemSO = slot as ScriptableObject;
            if (itemSO != null)
            {
              var l = LevelFromCost( slot.slotCost );
              // Items costing more than the last cap get tier -1 and go into neither table.
              if (l >= 0)
              {
                AddPlunder( m_allPlunder, l, itemSO );
                if (slot.slotScarce == false) AddPlunder( m_commonPlunder, l, itemSO );
              }
            }
            else
            {
              Debug.LogError( "Level plunder item invalid: " + slot.slotDisplayName );
            }
          }
        }
        else
        {
          Debug.LogError( "Level plunder list invalid: " + item.name );
        }
      }
      // Assigned last, so initialized stays false until both tables are complete.
      s_instance = this;
    }

    public static ScriptableObject GetRandomPlunder( int level, Include include )
    {
      ScriptableObject rv = null;
      if (initialized == false)
      {
        Debug.LogError( "Plunder levels not initialized" );
        return rv;
      }

      // SCARCE draws from the full table, so common items can also come back. COMMON never returns
      // a scarce item.
      var dic = (include == Include.SCARCE) ? s_instance.m_allPlunder : s_instance.m_commonPlunder;
      if (dic.ContainsKey( level ) == false)
      {
        Debug.LogError( "Plunder level missing: " + level + "[" + include + "]" );
        return rv;
      }

      var p = dic[level];
      if (p == null || p.Count < 1)
      {
        Debug.LogError( "Plunder level empty: " + level + "[" + include + "]" );
        return rv;
      }

      // The int overload of Random.Range excludes its upper bound, so the index always falls in
      // 0..Count-1.
      var index = Random.Range( 0, p.Count );
      rv = p[index];
      return rv;
    }

    /// <summary>
    /// With caps [10, 50, 200], cost 10 gives tier 0, cost 30 gives tier 1 (30 &gt; 10, 30 &lt;=
    /// 50), and cost 250 gives -1. An empty caps list makes every cost -1.
    /// </summary>
    private int LevelFromCost( int cost )
    {
      for (int i = 0; i < m_valueCap.Count; i++)
      {
        if (cost <= m_valueCap[i])
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Creates a tier's list the first time that tier receives an item. Later items are appended in
    /// encounter order, and duplicates are kept.
    /// </summary>
    private void AddPlunder( Dictionary<int, List<ScriptableObject>> dictionary, int level, ScriptableObject plunder )
    {
      List<ScriptableObject> list;
      if (dictionary.ContainsKey( level ))
      {
        list = dictionary[level];
      }
      else
      {
        list = new List<ScriptableObject>();
        dictionary[level] = list;
      }
      list.Add( plunder );
    }
  }
}
