/*
 * Supplies potion refill choices built from the player's current potion. It has no slot items of
 * its own: GetListItems logs an error and returns an empty list, so callers read refills instead.
 * Refresh discards the old entries and rebuilds them, each holding a potion fetched through
 * GetBySave from the current potion's save, with cost 0.
 */
using QuareVia;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {
public class RefillList : SlotListInterface {

  public class Entry {
    private Plunder m_plunder;

    private int m_cost;

    public Entry(Plunder plunder, int cost) {
      m_plunder = plunder;
      m_cost = cost;
    }

    public Plunder plunder {
      get { return m_plunder; }
    }

    public int cost {
      get { return m_cost; }
    }
  } 

  private Sprite m_icon;

  private List<Entry> m_refills = new List<Entry>();

  public RefillList(Sprite icon, Player player) {
    m_icon = icon;
    Refresh(player);
  }

  // SlotListInterface
  public string name {
    get { return "RefillList"; }
  }

  // SlotListInterface
  public SlotData.Kind slot {
    get { return SlotData.Kind.NONE; }
  }

  // SlotListInterface
  public string listName {
    get { return "Refill"; }
  }

  // SlotListInterface
  public Sprite listIcon {
    get { return m_icon; }
  }

  // SlotListInterface
  public List<SlotInterface> GetListItems(List<Plunder> inventory) {
    Debug.LogError("Refill GetListItems use unexpected");
    return new List<SlotInterface>();
  }

  public List<Entry> refills {
    get { return m_refills; }
  }

  /// <summary>
  /// With uses at USES_MAX nothing is added. Otherwise the USES_MAX - uses entry always comes
  /// first, then 10, 5 and 1 under their thresholds. For example, 8 uses yields four entries:
  /// USES_MAX - 8, 10, 5, 1. Equal numbers are not merged.
  /// </summary>
  public void Refresh(Player player) {
    m_refills.Clear();
    Potion potion = player.inventory.potion;
    if (potion.uses < Potion.USES_MAX) {
      AddPotion(potion, Potion.USES_MAX - potion.uses);
      if (potion.uses < 10) {
        AddPotion(potion, 10);
      }
      if (potion.uses < 15) {
        AddPotion(potion, 5);
      }
      if (potion.uses < 19) {
        AddPotion(potion, 1);
      }
    }
  }

  private void AddPotion(Potion potion, int uses) {
    Potion refill = Plunder.GetBySave(potion.GetSave()) as Potion;
    // Passes Add the difference between the requested number and the fetched potion's current
    // uses.
    refill.Add(uses - refill.uses);
    m_refills.Add(new Entry(refill, 0));
  }
} // class
} // namespace
