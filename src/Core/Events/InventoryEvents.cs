/*
 * Raises the static, argument-free InventoryFetched event; sending it while nobody has subscribed
 * does nothing.
 */
namespace Core.Events
{
    public class InventoryEvents
    {
        public delegate void BasicEvent ();
        
        public static event BasicEvent InventoryFetched;
        
        public static void SendInventoryFetchedEvent ()
        {
            if (InventoryFetched != null) InventoryFetched ();
        }
    }
}
