using System;

namespace Core.Utils
{
    /// <summary>
    /// Relays the iOS app delegate's callbacks; no platform here raises them.
    /// </summary>
    public static class AppDelegateLoudspeaker
    {
        public static event Action ReceivedMemoryWarning;
    }
}
