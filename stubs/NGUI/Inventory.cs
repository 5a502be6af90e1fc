// Stand-in for NGUI's inventory example classes (a Unity UI plug-in): items, item databases, the
// equipment and the item slot base class, written from what EquipItems, EquipRandomItem and
// UIEquipmentSlot call. Not NGUI.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
    public enum Slot { None, Weapon, Shield, Body, Head }

    public int id;
    public string name;
    public Slot slot = Slot.None;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
}

[System.Serializable]
public class InvGameItem
{
    public enum Quality { Poor, Common, Fine, Good, Sturdy, Polished, Superior, Rare, Enchanted, Epic, Legendary, Mythic }

    public Quality quality = Quality.Common;
    public int itemLevel = 1;

    public int id { get; private set; }
    public InvBaseItem baseItem { get; private set; }

    public InvGameItem(int id, InvBaseItem baseItem)
    {
        this.id = id;
        this.baseItem = baseItem;
    }
}

/// <summary>A database of base items; every enabled one is in list.</summary>
public class InvDatabase : MonoBehaviour
{
    public static readonly List<InvDatabase> list = new List<InvDatabase>();

    public List<InvBaseItem> items = new List<InvBaseItem>();

    void OnEnable() { list.Add(this); }

    void OnDisable() { list.Remove(this); }

    public static InvBaseItem FindByID(int id)
    {
        foreach (InvDatabase db in list)
        {
            foreach (InvBaseItem item in db.items)
            {
                if (item.id == id) return item;
            }
        }
        return null;
    }
}

/// <summary>What a character wears: one item per slot.</summary>
public class InvEquipment : MonoBehaviour
{
    private readonly Dictionary<InvBaseItem.Slot, InvGameItem> equipped = new Dictionary<InvBaseItem.Slot, InvGameItem>();

    public InvGameItem Equip(InvGameItem item)
    {
        return Replace(item.baseItem.slot, item);
    }

    /// <summary>Puts the item (or nothing) in the slot and returns what was there; an item made for
    /// another slot is refused: it is returned and the slot stays as it was.</summary>
    public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
    {
        if (item != null && item.baseItem.slot != slot) return item;
        InvGameItem previous = GetItem(slot);
        if (item == null) equipped.Remove(slot);
        else equipped[slot] = item;
        return previous;
    }

    public InvGameItem GetItem(InvBaseItem.Slot slot)
    {
        return equipped.TryGetValue(slot, out InvGameItem item) ? item : null;
    }
}

/// <summary>A slot that shows an item in its label; a click swaps it with the item held on the cursor.</summary>
public abstract class UIItemSlot : MonoBehaviour
{
    /// <summary>The item on the cursor, one for all slots.</summary>
    public static InvGameItem heldItem;

    public UILabel label;

    protected abstract InvGameItem observedItem { get; }

    protected abstract InvGameItem Replace(InvGameItem item);

    void Update()
    {
        InvGameItem item = observedItem;
        if (label != null) label.text = item == null ? string.Empty : item.baseItem.name;
    }

    void OnClick()
    {
        heldItem = Replace(heldItem);
    }
}
