/*
 * Keeps the player's gear as one list per slot kind, plus one merged potion, one treasure purse
 * and four ready slots for skills and scrolls. Index 0 of each list is the selected item. Items
 * from saves, drops, level equipment and purchases all pass through AddPlunder, which sorts them
 * by type and slot and reports whether each was packed, turned into cash, matched by an upgrade or
 * was a key. After a selected item changes, CalculateTraitTunes rebuilds the shared Attributes and
 * the player skin is refreshed. Ready slots refer to items owned by the lists, so removing an item
 * also clears any ready slot pointing at it, and SetReadySaves needs the items already loaded to
 * find its matches.
 */
using UnityEngine;

using System.Collections.Generic;

using FunSound;

namespace Dungeon
{
    //##########################################################################
    public class Inventory
    {
    /// <summary>
    /// Soft cap per slot list: AddPlunder still stores an item past it but reports PACK_OVER, e.g.
    /// a seventh distinct helmet makes the count 7 &gt; 6.
    /// </summary>
    public const int SLOT_MAXIMUM = 6;
    /// <summary>
    /// Number of ready slots; m_readied, SetReadySaves, GetReadySaves and every index check use it.
    /// </summary>
    public const int READY_MAXIMUM = 4;
    
    private Player m_player;
    private Attributes m_attributes;
    /// <summary>
    /// The one potion instance: picked-up potions add their uses to it instead of being stored, and
    /// m_potions holds only this instance so GetSlotChoices(POTION) has something to return.
    /// </summary>
    private Potion m_potion; //painful special case
    /// <summary>
    /// Single purse; every Treasure picked up or loaded is merged into it.
    /// </summary>
    private Treasure m_treasure; //gold
    private List<Plunder> m_potions = new List<Plunder>(); //max: 1
    /// <summary>
    /// For each equipment list, index 0 is the selected item: SelectPlunder moves a choice there
    /// and CalculateTraitTunes reads only that entry.
    /// </summary>
    private List<Plunder> m_helmets = new List<Plunder>();
    private List<Plunder> m_armors = new List<Plunder>();
    private List<Plunder> m_boots = new List<Plunder>();
    private List<Plunder> m_primaries = new List<Plunder>();
    private List<Plunder> m_offHands = new List<Plunder>();
    private List<Plunder> m_rings = new List<Plunder>();
    private List<Plunder> m_weakSkills = new List<Plunder>();
    private List<Plunder> m_strongSkills = new List<Plunder>();
    private List<Plunder> m_scrolls = new List<Plunder>();
    /// <summary>
    /// Ready slots by index; entries refer to instances held in the lists above, so the reference
    /// comparison in RemoveReadyPlunder finds them.
    /// </summary>
    private ReadySlot[] m_readied = new ReadySlot[READY_MAXIMUM];

    public Inventory(Player player, List<PlunderSave> save)
    {
        m_player = player;
        m_attributes = new Attributes();
        // Start from empty potion and treasure items so saved or picked-up ones can merge into
        // them.
        m_potion = Plunder.GetByData(Master.instance.emptyPotion) as Potion;
        m_potions.Add(m_potion);
        m_treasure = Plunder.GetByData(Master.instance.emptyTreasure) as Treasure;
        foreach(PlunderSave plunderSave in save)
        {
            Plunder plunder = Plunder.GetBySave(plunderSave);
            // Entries the factory cannot rebuild are skipped without a message.
            if(plunder != null)
            {
                List<Plunder> plunders;
                FunSound.SoundClip soundClip;
                // Saved items take the normal pickup path, so a saved potion adds its uses to the
                // empty potion and saved treasure fills the empty purse; the out results and sound
                // are ignored here.
                AddPlunder(plunder, out plunders, out soundClip);
            }
        }
        // Traits are computed once, after every saved item is in place; the first saved item of
        // each list ends up at index 0 and so is the selection.
        CalculateTraitTunes();
    }
    
    public Potion potion
    { get { return m_potion; } }
    
    public Treasure treasure
    { get { return m_treasure; } }
    
    public Attributes attributes
    { get { return m_attributes; } }

    /// <summary>
    /// Writes potion, then treasure, then the listed equipment lists in slot order; the constructor
    /// appends them back in that order, so each list's first entry, and with it the selection,
    /// comes back the same.
    /// </summary>
    public List<PlunderSave> GetSave()
    {
        List<PlunderSave> save = new List<PlunderSave>();

        save.Add(m_potion.GetSave());
        save.Add(m_treasure.GetSave());
        foreach(Plunder plunder in m_helmets)
        { save.Add(plunder.GetSave()); }
        foreach(Plunder plunder in m_armors)
        { save.Add(plunder.GetSave()); }
        foreach(Plunder plunder in m_boots)
        { save.Add(plunder.GetSave()); }
        foreach(Plunder plunder in m_primaries)
        { save.Add(plunder.GetSave()); }
        foreach(Plunder plunder in m_offHands)
        { save.Add(plunder.GetSave()); }
        foreach(Plunder plunder in m_rings)
        { save.Add(plunder.GetSave()); }
        foreach(Plunder plunder in m_scrolls)
        { save.Add(plunder.GetSave()); }
        
        return save;
    }

    /// <summary>
    /// Rebuilds all four ready slots from saved entries; entries past READY_MAXIMUM are ignored
    /// after the warning, and missing ones leave the slot empty.
    /// </summary>
    public void SetReadySaves(List<ReadySave> save)
    {
        if(save.Count > READY_MAXIMUM)
        { Debug.LogWarning("Inventory save readied list too large: " + save.Count + ">" + READY_MAXIMUM); }
        for(int index = 0; index < READY_MAXIMUM; ++index)
        {
            ReadySlot ready = new ReadySlot();
            ready.plunder = null;
            ready.action = null;
            ready.autoUse = false;
            if(index < save.Count)
            {
                ReadySave readySave = save[index];
                if(readySave.plunder != null)
                {
                    // The saved item is rebuilt only for matching; the slot stores the owned
                    // instance found below, not this copy.
                    Plunder plunder = Plunder.GetBySave(readySave.plunder);
                    // Items whose slot is not available at the player's current level are dropped
                    // here with a warning.
                    if(plunder != null && plunder.slotInterface != null && plunder.slotInterface.IsSlotAvailable(m_player.level))
                    {
                        List<Plunder> plunders = GetSlotChoices(plunder.slotInterface.slot);
                        foreach(Plunder found in plunders)
                        {
                            // Stops at the first exact duplicate; only an item implementing
                            // ActionInterface can be readied.
                            if(plunder.IsExactDuplicate(found))
                            {
                                if(found is ActionInterface)
                                {
                                    ready.plunder = found;
                                    ready.action = found as ActionInterface;
                                    ready.autoUse = readySave.autoUse;
                                }
                                else
                                { Debug.LogWarning("Inventory save readied not action: " + plunder.name + "(" + plunder.slotInterface.slot + "[" + plunders.Count + "])"); }
                                break;
                            }
                        }
                        if(ready.plunder == null)
                        { Debug.LogWarning("Inventory save readied not found: " + plunder.name + "(" + plunder.slotInterface.slot + "[" + plunders.Count + "])"); }
                    }
                    else
                    { Debug.LogWarning("Inventory save readied invalid: " + readySave.plunder.type + "." + readySave.plunder.variant); }
                }
            }
            // Called for every index, even empty ones, so each slot is overwritten; ReadyPlunder
            // still rejects items outside the skill and scroll kinds, leaving that slot as it was.
            ReadyPlunder(index, ready);
        }
    }
    
    /// <summary>
    /// Always returns READY_MAXIMUM entries, in slot order.
    /// </summary>
    public List<ReadySave> GetReadySaves()
    {
        List<ReadySave> save = new List<ReadySave>();
        for(int index = 0; index < READY_MAXIMUM; ++index)
        { save.Add(m_readied[index].GetSave()); }
        return save;
    }
    
    /// <summary>
    /// The bool |= operator evaluates both sides, so every item in every list gets its turn even
    /// after one reports a change; the potion list is not processed.
    /// </summary>
    public bool ProcessTurn()
    {
        bool invalidate = false;
        invalidate |= ProcessTurn(m_helmets);
        invalidate |= ProcessTurn(m_armors);
        invalidate |= ProcessTurn(m_boots);
        invalidate |= ProcessTurn(m_primaries);
        invalidate |= ProcessTurn(m_offHands);
        invalidate |= ProcessTurn(m_rings);
        invalidate |= ProcessTurn(m_weakSkills);
        invalidate |= ProcessTurn(m_strongSkills);
        invalidate |= ProcessTurn(m_scrolls);
        return invalidate;
    }

    /// <summary>
    /// Returns the selected item (index 0) and the number of choices; an empty or unknown slot
    /// gives null and 0.
    /// </summary>
    public Plunder GetSlotSelection(SlotData.Kind slot, out int selections)
    {
        List<Plunder> plunders = GetSlotChoices(slot);
        selections = plunders.Count;
        if(plunders.Count > 0)
        { return plunders[0]; }
        return null;
    }
    
    /// <summary>
    /// Returns the live list, so callers such as SellItem and RemoveUnusable change the inventory
    /// by editing it; an unknown kind gets a fresh empty list whose edits are lost.
    /// </summary>
    public List<Plunder> GetSlotChoices(SlotData.Kind slot)
    {
        switch(slot)
        {
        case SlotData.Kind.HELMET:
            return m_helmets;
        case SlotData.Kind.ARMOR:
            return m_armors;
        case SlotData.Kind.BOOT:
            return m_boots;
        case SlotData.Kind.PRIMARY:
            return m_primaries;
        case SlotData.Kind.OFF_HAND:
            return m_offHands;
        case SlotData.Kind.RING:
            return m_rings;
        case SlotData.Kind.SKILL_WEAK:
            return m_weakSkills;
        case SlotData.Kind.SKILL_STRONG:
            return m_strongSkills;
        case SlotData.Kind.SCROLL:
            return m_scrolls;
        case SlotData.Kind.POTION:
            return m_potions;
        }
        return new List<Plunder>();
    }

    /// <summary>
    /// Out-of-range indexes log an error and get a new empty slot instead of throwing.
    /// </summary>
    public ReadySlot GetReadySlot(int index)
    { 
        if(index < 0 || index >= READY_MAXIMUM)
        {
            Debug.LogError("GetReadySlot index invalid: " + index);
            return new ReadySlot() { plunder = null, action = null, autoUse = false };
        }
        return m_readied[index];
    }
    
    /// <summary>
    /// A null plunder skips the slot check and reaches the list helper, which returns false.
    /// Potions have nothing to select because only one potion exists.
    /// </summary>
    public bool SelectPlunder(SlotData.Kind slot, Plunder plunder)
    {
        if(plunder != null && plunder.slotInterface.slot != slot)
        {
            Debug.LogError("Selected gadget slot mismatch: " + plunder.slotInterface.slot + " != " + slot);
            return false;
        }
        switch(slot)
        {
        case SlotData.Kind.HELMET:
            return SelectPlunder(plunder, m_helmets);
        case SlotData.Kind.ARMOR:
            return SelectPlunder(plunder, m_armors);
        case SlotData.Kind.BOOT:
            return SelectPlunder(plunder, m_boots);
        case SlotData.Kind.PRIMARY:
            return SelectPlunder(plunder, m_primaries);
        case SlotData.Kind.OFF_HAND:
            return SelectPlunder(plunder, m_offHands);
        case SlotData.Kind.RING:
            return SelectPlunder(plunder, m_rings);
        case SlotData.Kind.SKILL_WEAK:
            return SelectPlunder(plunder, m_weakSkills);
        case SlotData.Kind.SKILL_STRONG:
            return SelectPlunder(plunder, m_strongSkills);
        case SlotData.Kind.SCROLL:
            return SelectPlunder(plunder, m_scrolls);
        case SlotData.Kind.POTION:
            Debug.LogError("No potion selection");
            break;
        default:
            Debug.LogError("Selected gadget unknown: " + slot);
            break;
        }
        return false;
    }
    
    /// <summary>
    /// Only weak skills, strong skills and scrolls that carry an action can be readied; any
    /// rejection returns false and leaves the slot unchanged.
    /// </summary>
    public bool ReadyPlunder(int index, ReadySlot ready)
    {
        if(index < 0 || index >= READY_MAXIMUM)
        {
            Debug.LogError("Readied index invalid: " + index);
            return false;
        }
        if(ready.plunder != null)
        {
            if(ready.action == null)
            {
                Debug.LogError("Readied action missing: " + ready.plunder.name);
                return false;
            }
            if(ready.plunder.slotInterface == null)
            {
                Debug.LogError("Readied gadget invalid: " + ready.plunder.name);
                return false;
            }
            switch(ready.plunder.slotInterface.slot)
            {
            case SlotData.Kind.SKILL_WEAK:
            case SlotData.Kind.SKILL_STRONG:
            case SlotData.Kind.SCROLL:
                break;
            default:
                Debug.LogError("Readied gadget slot invalid: " + ready.plunder.slotInterface.slot);
                return false;
            }
        }
        else
        {
            // Clearing a slot resets it to no action and no auto use, warning if the caller left
            // either set.
            if(ready.action != null)
            { Debug.LogWarning("Readied clear has action: " + index); }
            if(ready.autoUse)
            { Debug.LogWarning("Readied clear has auto use: " + index); }
            ready.action = null;
            ready.autoUse = false;
        }
        m_readied[index] = ready;
        return true;
    }


    /// <summary>
    /// Handles an item picked up in the level: stores or merges it, queues the drop's moves as
    /// offsets scaled by the zoom distance, releases it, then plays the pickup sound and refreshes
    /// the HUD.
    /// </summary>
    public void AddDrop(Drop drop)
    {
        if(drop == null)
        { return; } //no drop
        Plunder plunder = drop.plunder;
        List<Plunder> plunders = null;
        FunSound.SoundClip soundClip;
        Acquire acquire = AddPlunder(drop.plunder, out plunders, out soundClip);
        // UpgradeCondition held on an owned duplicate: the new copy is cashed out, traits and skin
        // are refreshed, and the drop takes the pack offset and then the cash offset.
        if(acquire == Acquire.UPGRADE)
        {
            CashOutPlunder(plunder);
            CalculateTraitTunes();
            m_player.SetBipedSkin();
            
            float distance = GameScene.instance.zoomDistance;
            drop.QueueMove(new Vector3(-distance,-distance,0f));
            drop.QueueMove(new Vector3(-distance,distance,0f));
            drop.QueueRelease();
        }
        else if(acquire == Acquire.PACK || acquire == Acquire.PACK_OVER)
        {
            CalculateTraitTunes();
            m_player.SetBipedSkin();
            
            float distance = GameScene.instance.zoomDistance;
            drop.QueueMove(new Vector3(-distance,-distance,0f));
            drop.QueueRelease();
        }
        else if(acquire == Acquire.CASH)
        {
            // Treasure was already added to the purse in AddPlunder; only a duplicate item is
            // converted to gold here.
            if(!(plunder is Treasure))
            { CashOutPlunder(plunder); }

            float distance = GameScene.instance.zoomDistance;
            drop.QueueMove(new Vector3(-distance,distance,0f));
            drop.QueueRelease();
        }
        else if(acquire == Acquire.KEY)
        {
            float distance = GameScene.instance.zoomDistance;
            drop.QueueMove(new Vector3(distance-1f,distance,0f));
            drop.QueueRelease();
        }
        else
        {
            // NONE: nothing was stored, so the drop is only released.
            drop.QueueRelease();
        }
        if(soundClip != null)
        { GameScene.instance.PlaySound(soundClip); }
        GameScene.instance.UpdateHud();
    }
    
    /// <summary>
    /// Fails without paying when the purse's converted gold is below the slot cost or the item is
    /// already owned (CASH); a newly packed item refreshes traits and skin before payment.
    /// </summary>
    public bool BuyItem(Plunder plunder)
    {
        if(plunder == null)
        { return false; }
        
        // slotCost is the same amount Pay later deducts.
        if(m_treasure.convertedGold < plunder.slotInterface.slotCost)
        {
            Debug.LogError("BuyItem too expensive");
            return false;
        }

        List<Plunder> plunders = null;
        FunSound.SoundClip soundClip;
        Acquire acquire = AddPlunder(plunder, out plunders, out soundClip);
        if(acquire == Acquire.CASH)
        {
            Debug.LogError("BuyItem inventory item exists");
            return false; //don't add it
        }
        else if(acquire == Acquire.UPGRADE)
        { Debug.LogError("BuyItem inventory upgraded item lost"); }
        else if(acquire == Acquire.PACK || acquire == Acquire.PACK_OVER)
        {
            CalculateTraitTunes();
            m_player.SetBipedSkin();
            if(acquire == Acquire.PACK_OVER)
            { Debug.LogError("BuyItem inventory over slot limit"); }
        }
        else
        {
            Debug.LogError("BuyItem inventory item upgraded");
            return false;
        }
        //plunder is owned by the player
        m_treasure.Pay(plunder.slotInterface.slotCost);
        return true;
    }
    
    /// <summary>
    /// Matches by reference, so only the owned instance is sold; it is cashed out, cleared from
    /// ready slots and removed. Unlike RemoveUnusable, no default item refills an emptied list.
    /// </summary>
    public bool SellItem(Plunder plunder)
    {
        if(plunder == null)
        { return false; }
        List<Plunder> plunders = GetSlotChoices(plunder.slotInterface.slot);
        for(int index = 0; index < plunders.Count; ++index)
        {
            if(plunders[index] == plunder)
            {
                CashOutPlunder(plunder);
                RemoveReadyPlunder(plunder);
                plunders.RemoveAt(index);
                CalculateTraitTunes();
                m_player.SetBipedSkin();
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Adds each item without drop moves, sound, trait recalculation or skin refresh.
    /// </summary>
    public void AddLevelEquipment(List<Plunder> equipment)
    {
        List<Plunder> plunders = null;
        FunSound.SoundClip soundClip = null;
        foreach(Plunder plunder in equipment)
        { AddPlunder(plunder, out plunders, out soundClip); }
    }
    
    /// <summary>
    /// Tops up only: with 1 use and minimum 3 it adds 2, and with 4 uses it adds nothing.
    /// </summary>
    public void SetMinimumPotions(int minimum)
    {
        if(m_potion.uses < minimum)
        { m_potion.Add(minimum - m_potion.uses); }
    }

    /// <summary>
    /// Only these six kinds are checked; traits and skin are refreshed once, and only if some list
    /// changed.
    /// </summary>
    public void RemoveUnusables()
    {
        bool changed = false;
        changed |= RemoveUnusable(SlotData.Kind.HELMET);
        changed |= RemoveUnusable(SlotData.Kind.ARMOR);
        changed |= RemoveUnusable(SlotData.Kind.BOOT);
        changed |= RemoveUnusable(SlotData.Kind.PRIMARY);
        changed |= RemoveUnusable(SlotData.Kind.OFF_HAND);
        changed |= RemoveUnusable(SlotData.Kind.SCROLL);
        if(changed)
        { CalculateTraitTunes(); m_player.SetBipedSkin(); }
    }
    
    /// <summary>
    /// NONE: not stored; CASH: treasure or an owned exact duplicate; KEY: exit enabled; PACK:
    /// stored, or potion merged; PACK_OVER: stored past SLOT_MAXIMUM; UPGRADE: UpgradeCondition
    /// held on an owned duplicate.
    /// </summary>
    private enum Acquire
    { NONE, CASH, KEY, PACK, PACK_OVER, UPGRADE }
    /// <summary>
    /// Treasure and keys are handled before slotInterface is read and are never stored in a list.
    /// GameScene checks let this run while no scene instance exists. The out list is the target
    /// slot list, null for treasure, keys and potions.
    /// </summary>
    private Acquire AddPlunder(Plunder plunder, out List<Plunder> plunders, out FunSound.SoundClip soundClip)
    {
        plunders = null;
        soundClip = null;
        if(plunder == null)
        {
            Debug.LogError("AddPlunder item missing");
            return Acquire.NONE;
        }
        else if(plunder is Treasure)
        {
            m_treasure.Add(plunder as Treasure);
            soundClip = GetGameSound(GameScene.Sounds.COIN_PICKUP);
            if(GameScene.instance != null)
            { GameScene.instance.UpdateHud(); }
            return Acquire.CASH;
        }
        else if(plunder is Key)
        {
            soundClip = GetGameSound(GameScene.Sounds.KEY_PICKUP);
            if(GameScene.instance != null)
            { GameScene.instance.EnableExit(); }
            return Acquire.KEY;
        }
        switch(plunder.slotInterface.slot)
        {
        case SlotData.Kind.POTION:
            CollectPotion(plunder);
            soundClip = GetGameSound(GameScene.Sounds.POTION_PICKUP);
            return Acquire.PACK;
        case SlotData.Kind.HELMET:
            plunders = m_helmets;
            soundClip = GetGameSound(GameScene.Sounds.ITEM_PICKUP);
            break;
        case SlotData.Kind.ARMOR:
            plunders = m_armors;
            soundClip = GetGameSound(GameScene.Sounds.ITEM_PICKUP);
            break;
        case SlotData.Kind.BOOT:
            plunders = m_boots;
            soundClip = GetGameSound(GameScene.Sounds.ITEM_PICKUP);
            break;
        case SlotData.Kind.PRIMARY:
            plunders = m_primaries;
            soundClip = GetGameSound(GameScene.Sounds.ITEM_PICKUP);
            break;
        case SlotData.Kind.OFF_HAND:
            plunders = m_offHands;
            soundClip = GetGameSound(GameScene.Sounds.ITEM_PICKUP);
            break;
        case SlotData.Kind.RING:
            plunders = m_rings;
            soundClip = GetGameSound(GameScene.Sounds.RING_PICKUP);
            break;
        case SlotData.Kind.SKILL_WEAK:
            plunders = m_weakSkills;
            soundClip = GetGameSound(GameScene.Sounds.ITEM_PICKUP);
            break;
        case SlotData.Kind.SKILL_STRONG:
            plunders = m_strongSkills;
            soundClip = GetGameSound(GameScene.Sounds.ITEM_PICKUP);
            break;
        case SlotData.Kind.SCROLL:
            plunders = m_scrolls;
            soundClip = GetGameSound(GameScene.Sounds.SCROLL_PICKUP);
            break;
        default:
            Debug.LogError("Unkown plunder type: " + plunder.GetType());
            return Acquire.NONE;
        }
        // Duplicates are never stored twice: the first exact duplicate decides between UPGRADE and
        // CASH, and the new item is not added.
        for(int index = 0; index < plunders.Count; ++index)
        {
            if(plunders[index].IsExactDuplicate(plunder))
            {
                if(plunders[index].UpgradeCondition(plunder))
                { return Acquire.UPGRADE; }
                return Acquire.CASH;
            }
        }
        plunders.Add(plunder);
        // Appended at the end, so a new item becomes the selection only if the list was empty.
        return plunders.Count > SLOT_MAXIMUM ? Acquire.PACK_OVER : Acquire.PACK;
    }
    
    
    /// <summary>
    /// Null without a scene; callers check the clip before playing it.
    /// </summary>
    private FunSound.SoundClip GetGameSound(GameScene.Sounds sound)
    {
        if(GameScene.instance != null)
        { return GameScene.instance.GetSound(sound); }
        return null;
    }


    private class CashOutData
    {
        private Drop m_newDrop;
        private List<Plunder> m_plunders;
        
        public CashOutData(Drop newDrop, List<Plunder> plunders)
        {
            m_newDrop = newDrop;
            m_plunders = plunders;
        }
        
        public Drop newDrop
        { get { return m_newDrop; } }
        
        public List<Plunder> plunders
        { get { return m_plunders; } }
    }
    private void CashOutGadgetResult(SlotData.Kind slot, bool cancelled, Plunder plunder, object parameter)
    {
        CashOutData cashOutData = parameter as CashOutData;
        for(int index = 0; index < cashOutData.plunders.Count; ++index)
        {
            if(cashOutData.plunders[index] == plunder)
            {
                cashOutData.plunders[index] = cashOutData.newDrop.plunder;
                if(plunder == cashOutData.newDrop.plunder)
                { Debug.LogError("New plunder already in inventory!"); }
                break;
            }
        }
        CashOutPlunder(plunder);
        CalculateTraitTunes();
        m_player.SetBipedSkin();
        
        float moveDistance = GameScene.instance.zoomDistance;
        if(plunder != cashOutData.newDrop.plunder)
        { cashOutData.newDrop.QueueMove(new Vector3(-moveDistance, -moveDistance, 0f)); }
        cashOutData.newDrop.QueueMove(new Vector3(-moveDistance, moveDistance, 0f));
        cashOutData.newDrop.QueueRelease();
    }
    
    /// <summary>
    /// Swaps the match with index 0: selecting C in [A, B, C] gives [C, B, A]. Returns false when
    /// it is already first, since nothing changed.
    /// </summary>
    private bool SelectPlunder(Plunder plunder, List<Plunder> plunders)
    {
        if(plunder == null)
        { return false; }

        int count = plunders.Count;
        for(int index = 0; index < count; ++index)
        {
            if(plunders[index].IsExactDuplicate(plunder))
            {
                if(index > 0)
                {
                    plunders[index] = plunders[0];
                    plunders[0] = plunder;
                    CalculateTraitTunes();
                    m_player.SetBipedSkin();
                    return true;
                }
                return false; //already selected!
            }
        }
        Debug.LogError("Selected plunder not found: " + plunder.name);
        return false;
    }
    
    
    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet visited. If the list ends empty
    /// and the slot defines a default item, a fresh one is added so the slot keeps an item.
    /// </summary>
    private bool RemoveUnusable(SlotData.Kind slot)
    {
        List<Plunder> plunders = GetSlotChoices(slot);
        bool changes = false;
        SlotData data = SlotData.GetData(slot);
        for(int index = plunders.Count-1; index >= 0; --index)
        {
            Plunder plunder = plunders[index];
            if(plunder == null || plunder.unusable)
            {
                RemoveReadyPlunder(plunder);
                plunders.RemoveAt(index);
                changes = true;
            }
        }
        if(plunders.Count < 1 && data != null && data.defaultItem != null)
        {
            Plunder plunder = Plunder.GetByData(data.defaultItem);
            if(plunder != null)
            {
                plunders.Add(plunder);
                changes = true;
            }
            else
            { Debug.LogError("Could not create default item: " + data.defaultItem.name); }
        }
        return changes;
    }
    
    /// <summary>
    /// Compares by reference and clears every matching slot, since one item may be readied in more
    /// than one.
    /// </summary>
    private void RemoveReadyPlunder(Plunder plunder)
    {
        if(plunder != null)
        {
            for(int index = 0; index < READY_MAXIMUM; ++index)
            {
                if(m_readied[index].plunder == plunder)
                {
                    m_readied[index].plunder = null;
                    m_readied[index].action = null;
                    m_readied[index].autoUse = false;
                }
            }
        }
    }
    
    
    /// <summary>
    /// Merges the picked-up potion's uses into the single potion; the picked-up instance is not
    /// kept.
    /// </summary>
    private void CollectPotion(Plunder plunder)
    {
        Potion potion = plunder as Potion;
        if(m_potion != null)
        { m_potion.Add(potion.uses); }
        else
        { Debug.LogError("Inventory potion missing"); }
        if(GameScene.instance != null)
        { GameScene.instance.UpdateHud(); }
    }
    
    /// <summary>
    /// Splits the item's cash-out value: the part GoldToRuby turns into rubies is subtracted back
    /// out via RubyToGold, so only the leftover is added as gold and no value counts twice.
    /// </summary>
    private void CashOutPlunder(Plunder plunder)
    {
        if(plunder != null)
        {
            int gold = Treasure.CashOutGold(plunder.slotInterface);
            int ruby = Treasure.GoldToRuby(gold);
            gold -= Treasure.RubyToGold(ruby);
            m_treasure.Add(0, gold, ruby);
            if(GameScene.instance != null)
            { GameScene.instance.UpdateHud(); }
        }
    }
    
    /// <summary>
    /// Null entries are skipped.
    /// </summary>
    private bool ProcessTurn(List<Plunder> plunders)
    {
        bool invalidate = false;
        for(int index = 0; index < plunders.Count; ++index)
        {
            Plunder plunder = plunders[index];
            if(plunder != null)
            { invalidate |= plunder.ProcessTurn(); }
        }
        return invalidate;
    }

    /// <summary>
    /// Rebuilds attributes from scratch using only the selected (index 0) helmet, armor, boots,
    /// ring, primary and off-hand; skills, scrolls and unselected items add nothing. Must run after
    /// any change to a list's first entry.
    /// </summary>
    private void CalculateTraitTunes()
    {
        m_attributes.Clear();
        if(m_helmets.Count > 0)
        { m_helmets[0].AccumulateTraits(m_attributes); }
        if(m_armors.Count > 0)
        { m_armors[0].AccumulateTraits(m_attributes); }
        if(m_boots.Count > 0)
        { m_boots[0].AccumulateTraits(m_attributes); }
        
        if(m_rings.Count > 0)
        { m_rings[0].AccumulateTraits(m_attributes); }
        if(m_primaries.Count > 0)
        { m_primaries[0].AccumulateTraits(m_attributes); }
        if(m_offHands.Count > 0)
        { m_offHands[0].AccumulateTraits(m_attributes); }
    }
    }
}
