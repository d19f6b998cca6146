using Assets.SimpleAndroidNotifications;

/// <summary>
/// The game's access to the device's scheduled local notifications.
/// </summary>
public static class LocalPushNotification
{
    public static void CancelAllLocalNotifications()
    {
        NotificationManager.CancelAll();
    }
}
