/*
 * Loads the shipped item data from a Resources JSON text asset and turns each entry into a runtime
 * accessor ScriptableObject, choosing the subclass by category and loading its prefabs and icon by
 * resource path. The equipped state is one saved boolean per item under a shared key prefix.
 * Equipping writes true for the chosen item and false for every other item of its category.
 * Reading the equipped item scans the accessors in file order and falls back to the first owned
 * one, using InventoryItemManager for ownership. Init must have run before any lookup, because
 * m_accessors is built there.
 */
using System;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Holds every item description (from Resources/Inventory/items.json) and what is equipped per
/// category ("cup", "balls", "blocks", "background"); the choice is saved per item.
/// </summary>
public class InventoryItemThemeManager : MonoSingleton<InventoryItemThemeManager>
{
    private const string ITEMS_FILE = "Inventory/items";
    private const string ICON_PATH = "Sprites/Items/";
    private const string EQUIPPED_KEY = "inventory_equipped_";
    private const string CATEGORY_CUP = "cup";
    private const string CATEGORY_BALLS = "balls";
    private const string CATEGORY_BLOCKS = "blocks";

    /// <summary>
    /// Serializable so JsonUtility can fill it, which means the field names must match the JSON
    /// keys exactly.
    /// </summary>
    [Serializable]
    public class ItemData
    {
        public string code;
        public string clientID;
        public string category;
        public string localisationKey;
        public string categoryLocalisationKey;
        /// <summary>
        /// Matched by name against ItemsFile.rarities; a name with no match leaves the accessor's
        /// rarity null.
        /// </summary>
        public string rarity;
        public bool owned;
        public bool isProduct;
        /// <summary>
        /// Resources paths, loaded in CreateAccessor; a path that loads nothing leaves a null entry
        /// in the prefab array.
        /// </summary>
        public string[] prefabs;
    }

    [Serializable]
    public class ItemsFile
    {
        public ItemRarity[] rarities;
        public ItemData[] items;
    }

    /// <summary>
    /// Built once in Init in the file's order, and that order decides which owned item becomes the
    /// fallback in GetCurrentlyEquippeditemFromCatagory.
    /// </summary>
    private List<InventoryItemAccessor> m_accessors;

    /// <summary>
    /// The shipped item data; InventoryItemManager reads the server side (code, owned) from it.
    /// </summary>
    public static ItemsFile LoadItemsFile()
    {
        // The path has no extension because Resources.Load takes paths relative to a Resources
        // folder without one.
        return JsonUtility.FromJson<ItemsFile>(Resources.Load<TextAsset>(ITEMS_FILE).text);
    }

    protected override void Init()
    {
        ItemsFile file = LoadItemsFile();
        m_accessors = new List<InventoryItemAccessor>();
        foreach (ItemData data in file.items)
        {
            InventoryItemAccessor accessor = CreateAccessor(data);
            accessor.name = data.clientID;
            accessor.clientID = data.clientID;
            accessor.category = data.category;
            accessor.localisationKey = data.localisationKey;
            accessor.categoryLocalisationKey = data.categoryLocalisationKey;
            // The icon is found by clientID, so an item X loads Sprites/Items/X, and a missing
            // sprite leaves displayImage null.
            accessor.displayImage = Resources.Load<Sprite>(ICON_PATH + data.clientID);
            // Array.Find returns null when no rarity has that name, and
            // GetInventoryItemRarietyWithClientID passes that null on.
            accessor.rarity = Array.Find(file.rarities, r => r.name == data.rarity);
            if (data.category == CATEGORY_CUP)
            {
                // Only cups get product details; for every other category productDetails stays
                // null.
                accessor.productDetails = ScriptableObject.CreateInstance<CupProductDetails>();
                accessor.productDetails.isProduct = data.isProduct;
            }
            m_accessors.Add(accessor);
        }
    }

    private static InventoryItemAccessor CreateAccessor(ItemData data)
    {
        // Every listed path is loaded before the category is checked, so the default case loads
        // them all but keeps only the first.
        GameObject[] prefabs = Array.ConvertAll(data.prefabs, path => Resources.Load<GameObject>(path));
        switch (data.category)
        {
            case CATEGORY_BALLS:
                SpillzInventoryItemBall ball = ScriptableObject.CreateInstance<SpillzInventoryItemBall>();
                ball.themeItemList = prefabs;
                return ball;
            case CATEGORY_BLOCKS:
                SpillzInventoryItemBlocks blocks = ScriptableObject.CreateInstance<SpillzInventoryItemBlocks>();
                blocks.blockList = prefabs;
                return blocks;
            // Covers "cup", "background" and any other category: a single theme item, the first
            // prefab, or null when the list is empty.
            default:
                SpillzInventoryItemAccessor item = ScriptableObject.CreateInstance<SpillzInventoryItemAccessor>();
                item.themeItem = prefabs.Length > 0 ? prefabs[0] : null;
                return item;
        }
    }

    public List<InventoryItemAccessor> GetAllAccessors()
    {
        return m_accessors;
    }

    public InventoryItemAccessor GetItemInformation(KangaObjects.InventoryItem item)
    {
        // Matches by clientID only and ignores code; it returns null for a null item or an unknown
        // clientID.
        return item == null ? null : m_accessors.Find(a => a.clientID == item.clientID);
    }

    /// <summary>
    /// The item saved as equipped in the category, else the first one the player owns there;
    /// null for a category with no items.
    /// </summary>
    public InventoryItemAccessor GetCurrentlyEquippeditemFromCatagory(string category)
    {
        InventoryItemAccessor fallback = null;
        foreach (InventoryItemAccessor accessor in m_accessors)
        {
            if (accessor.category != category)
            {
                continue;
            }
            // A saved true wins at once, and ownership is not checked for it.
            if (SaveDataManager.GetBool(EQUIPPED_KEY, accessor.clientID, false))
            {
                return accessor;
            }
            // Only the first owned item in file order is kept. For example, with items A (not
            // owned), B (owned) and C (owned) and none saved, B is returned.
            if (fallback == null && InventoryItemManager.Instance.HasItem(accessor.clientID))
            {
                fallback = accessor;
            }
        }
        return fallback;
    }

    public void EquipItem(KangaObjects.InventoryItem item)
    {
        InventoryItemAccessor equipped = GetItemInformation(item);
        if (equipped == null)
        {
            Debug.LogWarning("No item to equip for " + (item == null ? "null" : item.clientID));
            return;
        }
        // Writing false for the others leaves the chosen item as the only saved true in its
        // category, which the early return in GetCurrentlyEquippeditemFromCatagory relies on.
        foreach (InventoryItemAccessor accessor in m_accessors)
        {
            if (accessor.category == equipped.category)
            {
                SaveDataManager.SetBool(EQUIPPED_KEY, accessor.clientID, accessor == equipped);
            }
        }
        Debug.Log("Equipped " + equipped.clientID + " (" + equipped.category + ")");
    }
}
