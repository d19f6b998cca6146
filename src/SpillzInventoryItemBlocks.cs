/*
 * Inventory item asset that carries an array of block prefabs, creatable from the asset menu.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Inventory/Spillz Item Block")]
public class SpillzInventoryItemBlocks : InventoryItemAccessor
{
    public GameObject[] blockList;
}
