// AdsManager imports Core.Notification (GAPS slip 5); the notification code is in Core.Notifications.
namespace Core.Notification
{
}
