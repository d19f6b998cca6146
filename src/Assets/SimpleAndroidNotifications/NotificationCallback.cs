namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// Full open notification params (to omit magic string constants).
    /// </summary>
    public class NotificationCallback
    {
        /// <summary>
        /// Id and Data carry the opened notification's values.
        /// </summary>
        public int Id;
        public string Data;
    }
}
