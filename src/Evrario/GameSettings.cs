/*
 * Serializable container for the game's settings: the XP system values and the slow-device check
 * values.
 */
using System;
using EvrarioObjects.GameSettings;

namespace Evrario
{
    [Serializable]
    public class GameSettings
    {
        [Serializable]
        public class SlowDeviceCheckSettings
        {
            public int slowDeviceFrameThreshold;
            public int slowDeviceFrameCountTest;
        }

        public XPSystemSettings xpSystemSettings;
        public SlowDeviceCheckSettings slowDeviceCheckSettings;
    }
}
