using System.Collections.Generic;
using Core.Utils;

/// <summary>
/// Single-key bucket holding XP data.
/// </summary>
public class BucketXpData : BucketBase
{
    //The name of this bucket
    private const string BUCKET_KEY = "BUCKET_XP_DATA";
    public const string XP_DATA = "xp_data";
    
    public override void AddKeys( Dictionary<string, BucketBase> keyBucketDict )
    {
        keyBucketDict.Add( XP_DATA, this );
    }

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }
}
