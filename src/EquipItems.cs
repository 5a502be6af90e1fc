using UnityEngine;


/// <summary>
/// Example script that Equips a specified set of items on Start.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		// Runs once. It equips each listed ID with a random quality and level, then removes
		// itself.
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment equipment = GetComponent<InvEquipment>();
			// Adds InvEquipment when missing so the items have somewhere to go.
			if (equipment == null) equipment = gameObject.AddComponent<InvEquipment>();

			// The int Random.Range excludes 12, so quality is 0 to 11.
			const int maxQuality = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int itemID = itemIDs[i];
				InvBaseItem baseItem = InvDatabase.FindByID(itemID);

				if (baseItem != null)
				{
					// If you want to create a new item from scratch, this would be the way to do it
					InvGameItem gameItem = new InvGameItem(itemID, baseItem);

					// Adjust the details
					gameItem.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
					gameItem.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);

					// Equip the item
					equipment.Equip(gameItem);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + itemID);
			}
		}
		// Removes only this component, not its GameObject.
		Destroy(this);
	}
}
