namespace Core.Utils
{
    /// <summary>
    /// Daily challenge statistics, read under the keys DailyChallenges writes them with.
    /// </summary>
    public static class SaveKeys
    {
        public const string DAILY_CHALLENGE_BEST_RANK = BucketDailyChallenges.BEST_RANK;
        public const string DAILY_CHALLENGE_TOP_5 = BucketDailyChallenges.TOP_5;
        public const string DAILY_CHALLENGE_TOP_10 = BucketDailyChallenges.TOP_10;
        public const string DAILY_CHALLENGE_TOP_100 = BucketDailyChallenges.TOP_100;
        public const string DAILY_CHALLENGE_TOP_1000 = BucketDailyChallenges.TOP_1000;
    }
}
