using UnityEngine;


/// <summary>
/// Example script that randomly equips an item from the database.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Items are drawn only from the first database in InvDatabase.list.
		var items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		const int maxQuality = 12;
		// index runs from 0 to Count-1, and quality from 0 to 11, since the int Random.Range
		// excludes the maximum.
		int index = Random.Range(0, items.Count);
		InvBaseItem baseItem = items[index];

		InvGameItem invItem = new InvGameItem(index, baseItem);

		// Adjust these, it's a totally optional step, but it's here to illustrate the point
		invItem.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
		invItem.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
		
		// Equip the item
		equipment.Equip(invItem);
	}
}
