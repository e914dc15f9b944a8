/*
 * Collects the player's equipped-slot gadgets that need repair. GetListItems is not used: it logs
 * an error and returns an empty list, so callers read repairs. Refresh clears the entries and
 * rescans the helmet, armor, boot, primary and off-hand choices in that order. It keeps each
 * gadget's repair cost as it was at scan time, so the entries stay stale until Refresh runs again.
 */
using QuareVia;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon {
public class RepairList : SlotListInterface {

  public class Entry {
    private Gadget m_gadget;

    private int m_cost;

    public Entry(Gadget gadget, int cost) {
      m_gadget = gadget;
      m_cost = cost;
    }

    public Gadget gadget {
      get { return m_gadget; }
    }

    public int cost {
      get { return m_cost; }
    }
  } 

  private Sprite m_icon;

  private List<Entry> m_repairs = new List<Entry>();

  public RepairList(Sprite icon, Player player) {
    m_icon = icon;
    Refresh(player);
  }

  // SlotListInterface
  public string name {
    get { return "RepairList"; }
  }

  // SlotListInterface
  public SlotData.Kind slot {
    get { return SlotData.Kind.NONE; }
  }

  // SlotListInterface
  public string listName {
    get { return "Repair"; }
  }

  // SlotListInterface
  public Sprite listIcon {
    get { return m_icon; }
  }

  // SlotListInterface
  public List<SlotInterface> GetListItems(List<Plunder> inventory) {
    Debug.LogError("Repair GetListItems use unexpected");
    return new List<SlotInterface>();
  }

  public List<Entry> repairs {
    get { return m_repairs; }
  }

  public void Refresh(Player player) {
    m_repairs.Clear();
    AddGadgets(player, SlotData.Kind.HELMET);
    AddGadgets(player, SlotData.Kind.ARMOR);
    AddGadgets(player, SlotData.Kind.BOOT);
    AddGadgets(player, SlotData.Kind.PRIMARY);
    AddGadgets(player, SlotData.Kind.OFF_HAND);
  }

  private void AddGadgets(Player player, SlotData.Kind slot) {  
    List<Plunder> choices = player.inventory.GetSlotChoices(slot);
    // Choices that are not Gadget are skipped. There is no de-duplication across the five slot
    // scans.
    foreach (Plunder plunder in choices) {
      if (plunder is Gadget) {
        Gadget gadget = plunder as Gadget;
        // A gadget is listed only if it can degrade, has positive degradation and has a positive
        // repair cost.
        if (gadget.canDegrade && gadget.degradation > 0 && gadget.repairCost > 0) {
          m_repairs.Add(new Entry(gadget, gadget.repairCost));
        }
      }
    }
  }
} // class
} // namespace
