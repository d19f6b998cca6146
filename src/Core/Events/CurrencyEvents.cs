/*
 * Broadcasts a new currency value to any static CurrencyUpdated subscribers.
 */
namespace Core.Events
{
	public class CurrencyEvents
	{
		public static event System.Action<int> CurrencyUpdated;

		public static void SendEventCurrencyUpdate(int newValue)
		{
			if (CurrencyUpdated != null) CurrencyUpdated(newValue);
		}
	}
}
