/*
 * Serializable settings of one level: id, star thresholds, star play requirement, level and ball
 * type names, and challenge timer; BossSettings has no fields.
 */
using System;

namespace SpillzServerObjects
{
    [Serializable]
    public class SpillzLevel
    {
        [Serializable]
        public class BossSettings
        {
        }

        public string objectID;
        public BossSettings bossSettings;
        public int[] starThresholds;
        public int starPlayRequirement;
        public string levelType;
        public string ballType;
        public int challengeTimer;
    }
}
