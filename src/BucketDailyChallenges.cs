using System.Collections.Generic;
using Core.Utils;

/// <summary>
/// Saved data for the daily challenge; date-keyed entries take the date appended to the prefix.
/// </summary>
public class BucketDailyChallenges : BucketBase
{
	private const string BUCKET_KEY = "DAILY_CHALLENGES";

    //Spout challenge saves
    public const string CHALLENGE_TIME            = "daily_challenge_time_";
    public const string CHALLENGE_BALLS           = "daily_challenge_balls_";
    public const string CHALLENGE_POPUP_SHOWN     = "daily_challenge_popup_shown_";
    public const string BEST_RANK                 = "best_rank";
    public const string TOP_5                     = "top_5";
    public const string TOP_10                    = "top_10";
    public const string TOP_100                   = "top_100";
    public const string TOP_1000                  = "top_1000";
    
    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        keyBucketDict.Add(BEST_RANK, this);
        keyBucketDict.Add(CHALLENGE_TIME, this);
        keyBucketDict.Add(CHALLENGE_BALLS, this);
        keyBucketDict.Add(CHALLENGE_POPUP_SHOWN, this);
        keyBucketDict.Add(TOP_5, this);
        keyBucketDict.Add(TOP_10, this);
        keyBucketDict.Add(TOP_100, this);
        keyBucketDict.Add(TOP_1000, this);
    }

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }
}
