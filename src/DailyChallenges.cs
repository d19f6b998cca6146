using System;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using Evrario.Utils;
using UnityEngine;
using Application = UnityEngine.Application;

/// <summary>
/// Picks one level per day, simulates a ranking from time of day, and stores best daily results.
/// </summary>
public class DailyChallenges : MonoSingleton<DailyChallenges>, MenuObserver.IDelegate
{
    public const float MAX_TIME = 120.0f;

    private int m_todaysChallenge;
    
    private string m_today;
    private int    m_hour;
    private int    m_minute;

    protected override void Init()
    {
        // Sets the date key at start-up so saved results can be read before any challenge is
        // launched.
        DateTime dt = DateTime.Now;
        m_today = dt.ToLongDateString();

        EvrarioEvents.GameSettingsUpdated += ConfigurePopUpConditions;
        ConfigurePopUpConditions();
    }

    private void ConfigurePopUpConditions()
    {
        MenuObserver.Interest[] interests = new MenuObserver.Interest[1];

        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        interests[0] = MenuObserver.GenerateInterest(ScreenID.CHALLENGES_MAP_SCREEN, MenuObserver.Triggers.COMPLETED_CHALLENGE, Operator.GREATER, settings.dailyChallengeSettings.challengesBeforePopup, null);

        MenuObserver.Observer observer = new MenuObserver.Observer();
        observer.name = name;
        observer.interests = interests;
        observer.observerInterface = this;

        MenuObserver.Instance.RegisterInterests(observer);
    }

    public void PlayTodaysChallenge()
    {
        bool bIsNetworkReachable = Application.internetReachability != NetworkReachability.NotReachable;
        if ( !bIsNetworkReachable )
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        if (HasPlayedTodaysChallenge())
        {
            MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) => {
                if (result != AdsManager.VideoResult.Skipped)
                {
                    LaunchTodaysChallenge();
                }
            }, "RewardDailyRetry");
        }
        else
        {
            LaunchTodaysChallenge();
        }
    }

    private void LaunchTodaysChallenge()
    {
        DateTime dt = DateTime.Now;
        // Seeded by day of year, so everyone gets the same level on a given day, and that day
        // repeats the next year; levels below index 100 are never picked.
        System.Random rand = new System.Random(dt.DayOfYear);

        SpillzServerObjects.SpillzLevel[] levels = MonoSingleton<LevelManager>.Instance.GetLevelSettings(false);
        // Needs more than 100 levels; if there are exactly 100 Next returns 100 and it falls out
        // of range, and if there are fewer it throws.
        m_todaysChallenge = rand.Next(100, levels.Length);
        m_today = dt.ToLongDateString();

        GameplayScreen gameplayScreen = (GameplayScreen)SpillzScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN, false);
        int cupIndex = MonoSingleton<LevelManager>.Instance.GetCurrentCupIndex();
        Arena arena = MonoSingleton<LevelManager>.Instance.LoadLevel(m_todaysChallenge, cupIndex, false);
        MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.DAILY_CHALLENGE);
        gameplayScreen.Configure(arena, false, false, false, false);

        // Launching marks the popup as shown so it is not offered again today.
        SaveDataManager.SetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, m_today, true);
    }

    public int GetCurrentRank()
    {
        int balls = SaveDataManager.GetInt(BucketDailyChallenges.CHALLENGE_BALLS, m_today);
        // No saved time counts as the full MAX_TIME.
        float time = SaveDataManager.GetFloat(BucketDailyChallenges.CHALLENGE_TIME, m_today, MAX_TIME);

        return GetRank(time, balls);
    }

    protected override void Update()
    {
        base.Update();
        m_hour   = DateTime.Now.Hour;
        m_minute = DateTime.Now.Minute;
    }

    /// <summary>
    /// Rank is mostly balls scaled to the player count, with a small time bonus; e.g. 1374 players,
    /// 80 balls and 60 seconds give 20 times 13.74 plus 6.87, about 281.7, so rank 281.
    /// </summary>
    public int GetRank(float time, int numBalls)
    {
       float totalPlayers     = GetTotalPlayers();       
       float percenageOfRanks = (totalPlayers / 100.0f);

       float rankUsingBalls = 100.0f - numBalls;   // full marks would rank number 1 -> no balls would rank 100
       float rankScaler     = percenageOfRanks * ( 1.0f - ( time / MAX_TIME ));

       float rank = ( rankUsingBalls * percenageOfRanks ) + rankScaler;

       //update best rank
       int bestRank = SaveDataManager.GetInt(BucketDailyChallenges.BEST_RANK, (int)totalPlayers);
       // The stored best rank is written without the date key, so it is shared across days.
       if(rank < bestRank)
       {
           SaveDataManager.SetInt(BucketDailyChallenges.BEST_RANK, (int)rank);
       }

       //check % and update
       if (rank <= 5.0f)
       {
           int count = SaveDataManager.GetInt(BucketDailyChallenges.TOP_5, 0);
           count++;
           SaveDataManager.SetInt(BucketDailyChallenges.TOP_5, count);
       }
       if (rank <= 10.0f)
       {
           int count = SaveDataManager.GetInt(BucketDailyChallenges.TOP_10, 0);
           count++;
           SaveDataManager.SetInt(BucketDailyChallenges.TOP_10, count);
       }
       if (rank <= 100.0f)
       {
           int count = SaveDataManager.GetInt(BucketDailyChallenges.TOP_100, 0);
           count++;
           SaveDataManager.SetInt(BucketDailyChallenges.TOP_100, count);
       }
       if(rank <= 1000.0f)
       {
           int count = SaveDataManager.GetInt(BucketDailyChallenges.TOP_1000, 0);
           count++;
           SaveDataManager.SetInt(BucketDailyChallenges.TOP_1000, count);
       }

       // Never reports below rank 1.
       return Math.Max((int)rank,1);
    }

    public bool HasPlayedTodaysChallenge()
    {
        // -1 is the default for "no result today".
        int balls = SaveDataManager.GetInt(BucketDailyChallenges.CHALLENGE_BALLS, m_today, -1);
        return balls != -1;
    }

    public int GetTotalPlayers()
    {
        // Fake player count grows through the day, e.g. 10:30 gives 6870 plus 210, 7080; just
        // after midnight it is 0.
        return (m_hour * 687) + (m_minute * 7);        
    }

    public void SetDailyChallengeTime(float time)
    {
        // Keeps only the fastest time, capped at MAX_TIME.
        time = Mathf.Min(time, MAX_TIME);

        float oldTime = SaveDataManager.GetFloat(BucketDailyChallenges.CHALLENGE_TIME, m_today, MAX_TIME);
        if (time < oldTime)
        {
            SaveDataManager.SetFloat(BucketDailyChallenges.CHALLENGE_TIME, m_today, time);
        }
    }

    public void SetDailyChallengeBalls(int balls)
    {
        // Keeps only the highest ball count for the day.
        int oldBalls = SaveDataManager.GetInt(BucketDailyChallenges.CHALLENGE_BALLS, m_today, 0);
        if(balls > oldBalls)
        {
            SaveDataManager.SetInt(BucketDailyChallenges.CHALLENGE_BALLS, m_today, balls);
        }
    }

    public void Notify(object data)
    {
        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        // Shown at most once per day and only while daily challenges are enabled.
        if (settings.dailyChallengeSettings.active && !SaveDataManager.GetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, m_today, false))
        {
            SaveDataManager.SetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, m_today, true);
            PopupBase.ShowPopup<PopUpDailyChallenge>("Prefabs/Popups/PopUpDailyChallenge");
        }
    }
}
