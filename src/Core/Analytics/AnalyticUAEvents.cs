/*
 * Each event keeps a window start and a running amount in PlayerPrefs, under its name with
 * '_start' and '_count' added. Most events add 1 per action; time spent adds the seconds between
 * BeginYTimeSpentInXHours and EndYTimeSpentInXHours.
 */
using Core.Utils;
using UnityEngine;

namespace Core.Analytics
{
    /// <summary>
    /// User-acquisition events: each counts an action and sends its event when Y of them happen
    /// within a window of X hours (once per window). Counts are kept in PlayerPrefs.
    /// </summary>
    public static class AnalyticUAEvents
    {
        private const int HOURS = 24;
        private static long s_timeSpentStart;

        public static void TryToSendEventYAdsWatchedInXHours()
        {
            Count("ua_5_ads_watched_in_24_hours", 1, 5);
        }

        public static void TryToSendEventYInterAdsWatchedInXHours()
        {
            Count("ua_5_inter_ads_watched_in_24_hours", 1, 5);
        }

        public static void TryToSendEventYRewardAdsWatchedInXHours()
        {
            Count("ua_3_reward_ads_watched_in_24_hours", 1, 3);
        }

        public static void TryToSendEventYAdsClickedInXHours()
        {
            Count("ua_2_ads_clicked_in_24_hours", 1, 2);
        }

        public static void TryToSendEventYSessionsInXHours()
        {
            Count("ua_3_sessions_in_24_hours", 1, 3);
        }

        public static void BeginYTimeSpentInXHours()
        {
            s_timeSpentStart = Date.GetEpochTimeSeconds();
        }

        public static void EndYTimeSpentInXHours()
        {
            // End without a matching Begin adds nothing, and clearing the start stops a second End
            // from counting the same span.
            if (s_timeSpentStart > 0)
            {
                Count("ua_30_minutes_in_24_hours", (int)(Date.GetEpochTimeSeconds() - s_timeSpentStart), 30 * 60);
                s_timeSpentStart = 0;
            }
        }

        private static void Count(string eventName, int amount, int threshold)
        {
            int now = (int)Date.GetEpochTimeSeconds();
            string startKey = eventName + "_start";
            string countKey = eventName + "_count";
            int count = PlayerPrefs.GetInt(countKey, 0);
            // The window is fixed, not sliding: it restarts with the first action more than 24
            // hours after its start, and a start never set reads as 0 and always restarts it.
            if (now - PlayerPrefs.GetInt(startKey, 0) > HOURS * 3600)
            {
                PlayerPrefs.SetInt(startKey, now);
                count = 0;
            }
            PlayerPrefs.SetInt(countKey, count + amount);
            // Sent only when this amount crosses the threshold, so at most once per window; with a
            // threshold of 5 the fifth action sends it and the sixth does not. For time spent,
            // 1200 seconds and then 700 crosses 1800 on the second.
            if (count < threshold && count + amount >= threshold)
            {
                Dispatcher.SendEvent(eventName);
            }
        }
    }
}
