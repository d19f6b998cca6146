namespace KangaObjects
{
    /// <summary>
    /// An item of the player's inventory as the server knows it: code is the transaction key.
    /// </summary>
    public class InventoryItem
    {
        public string code;
        public string clientID;
    }
}

namespace EvrarioObjects
{
    /// <summary>
    /// The older name of KangaObjects.InventoryItem; every item is made as this type so both names
    /// hold it.
    /// </summary>
    public class InventoryItem : KangaObjects.InventoryItem
    {
    }
}
