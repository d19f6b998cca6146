namespace Evrario.Market
{
    /// <summary>
    /// Inventory transaction types (Core.Events.InventoryEvents is the event hub).
    /// </summary>
    public static class InventoryEvents
    {
        public const int GET = 1;
    }
}
