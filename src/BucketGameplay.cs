using System.Collections.Generic;

/// <summary>
/// Gameplay saves; keys ending in an underscore take a suffix such as a level index.
/// </summary>
public class BucketGameplay : BucketBase
{
	//The name of this bucket
	private const string BUCKET_KEY = "BUCKET_GAMEPLAY";

    //Miscellaneous Gameplay Values
    public const string LEVEL_FAILS = "level_fails_";
    public const string LEVEL_RETRIES = "level_retries_";
    public const string DIFFICULTY_LEVEL = "difficulty_level_";
    public const string WINLOSE_COUNT = "win_lose_count_";
    public const string NUMBER_OF_LEVELS_SINCE_FREE_PRIZE_SHOWN = "number_of_levels_since_free_prize_shown";
    public const string EXTRA_BALLS_LEVEL_PLAYED = "extra_balls_level_played_";

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
		keyBucketDict.Add(LEVEL_FAILS, this);
		keyBucketDict.Add(LEVEL_RETRIES, this);
		keyBucketDict.Add(DIFFICULTY_LEVEL, this);
        keyBucketDict.Add(WINLOSE_COUNT, this);
        keyBucketDict.Add(NUMBER_OF_LEVELS_SINCE_FREE_PRIZE_SHOWN, this);
        keyBucketDict.Add(EXTRA_BALLS_LEVEL_PLAYED, this);
    }

    public override string GetBucketKey()
    {
		return BUCKET_KEY;
    }
}
