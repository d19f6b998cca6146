namespace Core.Events
{
    public static class XPSystemEvents
    {
        public delegate void DoubleXPLevelUpEvent(bool willLevelUp);

        /// <summary>
        /// Tells the XP bar whether taking the double XP offer would level the player up.
        /// </summary>
        public static event DoubleXPLevelUpEvent DoubleXPLevelUp;

        public static void SendDoubleXPLevelUp(bool willLevelUp)
        {
            if (DoubleXPLevelUp != null) DoubleXPLevelUp(willLevelUp);
        }
    }
}
