/*
 * Raises the static ProductsFetched event with no arguments; sending it before anyone subscribes
 * does nothing.
 */
namespace Core.Events
{
    public class MarketEvents
    {
        public delegate void ProductsFetchedDelegate ();
        
        public static event ProductsFetchedDelegate ProductsFetched;
        
        public static void SendProductsFetchedEvent ()
        {
            if (ProductsFetched != null) ProductsFetched ();
        }
    }
}
