/*
 * Drives the inventory through Session scripts and checks the player's InvEquipment. It covers
 * EquipItems equipping IDs and then removing itself, the random button, and slot clicks that swap
 * items with the static UIItemSlot.heldItem. Equipment and Slot look objects up by name on each
 * call, so they read the scene's state after each Session step.
 */
using UnityEngine;
using Xunit;

public class InventoryTests
{
    private static InvEquipment Equipment()
    {
        return GameObject.Find("Player").GetComponent<InvEquipment>();
    }

    private static UIEquipmentSlot Slot(string name)
    {
        return GameObject.Find(name).GetComponent<UIEquipmentSlot>();
    }

    [Fact]
    public void EquipItemsEquipsItsIdsWarnsOnUnknownOnesAndRemovesItself()
    {
        // ID 99 is not in any database, so it only logs a warning while 1 and 2 still get
        // equipped.
        string output = Session.Play("equip:1,2,99");
        Assert.Contains("warning: Can't resolve the item ID of 99", output);
        InvGameItem sword = Equipment().GetItem(InvBaseItem.Slot.Weapon);
        InvGameItem shield = Equipment().GetItem(InvBaseItem.Slot.Shield);
        Assert.Equal("Sword", sword.baseItem.name);
        Assert.Equal("Shield", shield.baseItem.name);
        Assert.InRange(sword.itemLevel, 1, 10);
        Assert.InRange(shield.itemLevel, 5, 15);
        Assert.InRange((int)sword.quality, 0, 11);
        Assert.Null(Equipment().GetItem(InvBaseItem.Slot.Body));
        Assert.Null(GameObject.Find("Player").GetComponent<EquipItems>());
        Assert.Equal("Sword", Slot("SlotWeapon").label.text);

        // An object without InvEquipment shows that EquipItems adds one itself; the short wait
        // lets it run and then remove itself.
        GameObject bare = new GameObject("Bare");
        bare.AddComponent<EquipItems>().itemIDs = new[] { 3 };
        Session.Then("wait:0.1");
        Assert.Equal("Armor", bare.GetComponent<InvEquipment>().GetItem(InvBaseItem.Slot.Body).baseItem.name);
        Assert.Null(bare.GetComponent<EquipItems>());
    }

    [Fact]
    public void LevelsStayWithinTheItemsRange()
    {
        Session.Play("equip:4");
        // Levels are random, so sixty rounds, each with a fresh EquipItems and one frame, test the
        // range repeatedly.
        for (int i = 0; i < 60; i++)
        {
            GameObject.Find("Player").AddComponent<EquipItems>().itemIDs = new[] { 4 };
            Engine.Frame();
            Assert.InRange(Equipment().GetItem(InvBaseItem.Slot.Head).itemLevel, 1, 5);
        }
    }

    [Fact]
    public void TheRandomButtonEquipsAnItemOfTheFirstDatabase()
    {
        Session.Play("equip:1", "tap:RandomButton");
        int equipped = 0;
        foreach (InvBaseItem.Slot slot in new[] { InvBaseItem.Slot.Shield, InvBaseItem.Slot.Body, InvBaseItem.Slot.Head })
            if (Equipment().GetItem(slot) != null) equipped++;
        InvGameItem weapon = Equipment().GetItem(InvBaseItem.Slot.Weapon);
        // A random item from the first database either fills one of the three other slots or
        // replaces the sword with an item whose id is 0.
        Assert.True(equipped == 1 || weapon.id == 0);

        // With the first database empty, a tap must leave the weapon slot as it was.
        InvDatabase.list[0].items.Clear();
        Session.Then("tap:RandomButton");
        Assert.Same(weapon, Equipment().GetItem(InvBaseItem.Slot.Weapon));
    }

    [Fact]
    public void ASlotClickSwapsItsItemWithTheHeldOne()
    {
        // Tapping an empty slot with nothing held picks nothing up.
        Session.Play("equip:1", "tap:SlotShield");
        Assert.Null(UIItemSlot.heldItem);

        InvGameItem sword = Equipment().GetItem(InvBaseItem.Slot.Weapon);
        Session.Then("tap:SlotWeapon");
        Assert.Same(sword, UIItemSlot.heldItem);
        Assert.Null(Equipment().GetItem(InvBaseItem.Slot.Weapon));
        Assert.Equal("", Slot("SlotWeapon").label.text);

        Session.Then("tap:SlotWeapon");
        Assert.Null(UIItemSlot.heldItem);
        Assert.Same(sword, Equipment().GetItem(InvBaseItem.Slot.Weapon));
        Assert.Equal("Sword", Slot("SlotWeapon").label.text);

        // The sword is picked up, then refused by the shield slot, so it stays held and the shield
        // slot stays empty.
        Session.Then("tap:SlotWeapon", "tap:SlotShield");
        Assert.Same(sword, UIItemSlot.heldItem);
        Assert.Null(Equipment().GetItem(InvBaseItem.Slot.Shield));

        // A slot without equipment keeps the held item and shows an empty label.
        Slot("SlotHead").equipment = null;
        Session.Then("tap:SlotHead");
        Assert.Same(sword, UIItemSlot.heldItem);
        Assert.Equal("", Slot("SlotHead").label.text);
    }
}
