/*
 * Serializable XP system switches and numbers, held in the xpSystemSettings field of GameSettings.
 */
using System;

namespace EvrarioObjects.GameSettings
{
    [Serializable]
    public class XPSystemSettings
    {
        public bool xpSystemOn;
        public int xpDoubleButtonShowPercentage;
        public float xpModifier;
        public bool watchVideoToEquip;
        public int delayLaterButtonForXLevels;
        public bool twoStageUnlockReroll;
    }
}
