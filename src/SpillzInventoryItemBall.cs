/*
 * Inventory item asset that carries an array of theme prefabs, creatable from the asset menu.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Inventory/Spillz Item Ball")]
public class SpillzInventoryItemBall : InventoryItemAccessor
{
    public GameObject[] themeItemList;
}
