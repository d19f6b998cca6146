/*
 * Inventory item asset that carries one extra theme prefab, creatable from the asset menu.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Inventory/Spillz Item")]
public class SpillzInventoryItemAccessor : InventoryItemAccessor
{
    public GameObject themeItem;
}
