// Stands in for the device's haptic engine: logs each pulse instead of vibrating.
using UnityEngine;

namespace Haptics
{
    public static class HapticEngine
    {
        public static void Play(string pattern)
        {
            Debug.Log("[Haptics] " + pattern);
        }
    }
}
