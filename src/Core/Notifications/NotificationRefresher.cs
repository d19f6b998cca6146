using Core.Utils;
using UnityEngine;

namespace Core.Notifications
{
    /// <summary>
    /// Announces something new for the player, such as an inventory item just won.
    /// </summary>
    public class NotificationRefresher : MonoSingleton<NotificationRefresher>
    {
        public void SendLocalNotification(string clientID, string type)
        {
            Debug.Log("Notification " + type + ": " + clientID);
        }
    }
}
