using UnityEngine;

/// <summary>
/// Description of one cosmetic item: what it is called, its category, its rarity and the prefab
/// (or prefabs, in the subclasses) it puts in the game when equipped.
/// </summary>
public class InventoryItemAccessor : ScriptableObject
{
    public string clientID;
    public string category;
    public string localisationKey;
    public string categoryLocalisationKey;
    public Sprite displayImage;
    public CupProductDetails productDetails;
    public ItemRarity rarity;
}
