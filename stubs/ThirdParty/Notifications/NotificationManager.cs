// Stands in for the Android local-notification plugin: a device with nothing scheduled; calls are logged.
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public static void CancelAll()
        {
            Debug.Log("Notifications: cancel all");
        }
    }
}
