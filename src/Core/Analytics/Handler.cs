using UnityEngine;

namespace Core.Analytics
{
    public static class Handler
    {
        public static void Initialize(string playerId)
        {
            Debug.Log("[Analytics] session player=" + (playerId ?? "none"));
        }

        public static void FlushSession()
        {
            // Events are written as they are sent, so nothing is queued.
        }
    }
}
