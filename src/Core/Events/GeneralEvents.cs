/*
 * Holds static, parameterless events for a system back press and a Facebook account swap; each
 * Send method raises its event and does nothing when nobody has subscribed.
 */
namespace Core.Events
{
	public class GeneralEvents
	{
        public delegate void GameEvent ();
        
        public static event GameEvent SystemBackPressed;
        
        public static void SendSystemBackPressedEvent ()
        {
            if (SystemBackPressed != null) SystemBackPressed ();
        }
        
        public static event GameEvent FacebookAccountSwapped;
        
        public static void SendFacebookAccountSwappedEvent ()
        {
            if (FacebookAccountSwapped != null) FacebookAccountSwapped ();
        }
	}
}
