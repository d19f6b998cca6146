using System.Collections.Generic;
using Core.Analytics;
using Core.LCAP;
using Core.Utils;
using Evrario.Utils;
using UnityEngine;

public class BucketStats : BucketBase 
{
    //The name of this bucket
    private const string BUCKET_KEY = "BUCKET_STATS";
    
    public const string SESSIONS_PLAYED = "sessions_played";
    public const string SESSIONS_PLAYED_THIS_VERSION = "sessions_played_this_version";

    public override string GetBucketKey() { return BUCKET_KEY; }
    
    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict) 
    {
        base.AddKeys(keyBucketDict);

        keyBucketDict.Add(SESSIONS_PLAYED, this);
        keyBucketDict.Add(SESSIONS_PLAYED_THIS_VERSION, this);
    }

    /// <summary>
    /// On a new app version the per-version session count restarts at zero once the loaded data
    /// exists.
    /// </summary>
    protected override void ProcessDataFromDisk() 
    {
        base.ProcessDataFromDisk();

        if (m_data != null && MonoSingleton<Evrario.Server>.Instance.IsNewVersion)
        {
            //If we're in a new version, set some values
            SetValue(SESSIONS_PLAYED_THIS_VERSION, 0);
        }
    }
}
