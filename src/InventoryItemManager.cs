using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The player's inventory. The game-server stand-in has no inventory service, so the items the
/// player got are kept on disk through SaveDataManager; the starting items come from the item data.
/// </summary>
public class InventoryItemManager : MonoSingleton<InventoryItemManager>
{
    private const string OWNED_KEY = "inventory_owned_";

    private List<EvrarioObjects.InventoryItem> m_items;
    private HashSet<string> m_startingItems;

    protected override void Init()
    {
        m_items = new List<EvrarioObjects.InventoryItem>();
        m_startingItems = new HashSet<string>();
        foreach (InventoryItemThemeManager.ItemData data in InventoryItemThemeManager.LoadItemsFile().items)
        {
            m_items.Add(new EvrarioObjects.InventoryItem { code = data.code, clientID = data.clientID });
            if (data.owned)
            {
                m_startingItems.Add(data.clientID);
            }
        }
        Core.Events.InventoryEvents.SendInventoryFetchedEvent();
    }

    /// <summary>
    /// The inventory entry for an item, owned or not; null when there is none.
    /// </summary>
    public EvrarioObjects.InventoryItem GetInventoryItemWithClientID(string clientID)
    {
        return m_items.Find(i => i.clientID == clientID);
    }

    public ItemRarity GetInventoryItemRarietyWithClientID(string clientID)
    {
        InventoryItemAccessor accessor = InventoryItemThemeManager.Instance.GetItemInformation(GetInventoryItemWithClientID(clientID));
        return accessor == null ? null : accessor.rarity;
    }

    public bool HasItem(string clientID)
    {
        EvrarioObjects.InventoryItem item = GetInventoryItemWithClientID(clientID);
        return item != null && (m_startingItems.Contains(clientID) || SaveDataManager.GetBool(OWNED_KEY, item.code, false));
    }

    /// <summary>
    /// Every inventory entry the player does not own yet.
    /// </summary>
    public List<EvrarioObjects.InventoryItem> GetItemsNotOwned()
    {
        return m_items.FindAll(i => !HasItem(i.clientID));
    }

    public void AddItem(string code)
    {
        if (!m_items.Exists(i => i.code == code))
        {
            Debug.LogWarning("No inventory item with code " + code);
            return;
        }
        SaveDataManager.SetBool(OWNED_KEY, code, true);
        Debug.Log("Inventory item obtained: " + code);
        Core.Events.InventoryEvents.SendInventoryFetchedEvent();
    }
}
