/*
 * Decides whether an interstitial ad may be shown and whether ad-free players get free rewards,
 * using server-provided game settings, locally stored counters and in-memory ad timestamps. Init
 * subscribes to ad events so that reward-ad and interstitial timestamps update as ads are shown.
 * CanShowAnyInterstitial combines counts, app uptime and cooldowns into one gate, and
 * CanShowInterstitialAtLocation adds a per-location switch on top of it. The timestamps are
 * static, so they start at zero on each launch, and they are not saved.
 */
using UnityEngine;
using Core.Utils;
using SpillzServerObjects;
using Core.Ads;

using Core.Events;

public class GameSettingsUtils : MonoSingleton<GameSettingsUtils>
{
    #region constants
    public const string BEFORE_GAME_OVER_POPUP = "interstitial_before_game_over_popup";
    public const string GAME_OVER_RETRY = "interstitial_game_over_retry";
    public const string GAME_OVER_HOME = "interstitial_game_over_home";
    public const string PAUSE_RETRY = "interstitial_pause_retry";
    public const string QUICK_RETRY = "interstitial_quick_restart";
    public const string PAUSE_QUIT = "interstitial_pause_quit";
    public const string NEXT_LEVEL = "interstitial_next_level";

    public const string ENDLESS_CONTINUE = "EndlessContinue";
    public const string ENDLESS_BONUS_SPIN = "EndlessBonusSpin";
    public const string EXTRA_BALLS = "ExtraBalls";
    public const string REWARD_SKIP_LEVEL = "RewardSkipLevel";
    public const string REWARD_DAILY_RETRY = "RewardDailyRetry";

    private const string INTERSTITIAL_START_DELAY = "interstitial_start_delay";
    private const string BANNER_REFRESH_TIMER = "banner_refresh_timer";
    /// <summary>
    /// These keys, with NUMBER_OF_INTERSTITIALS_VIEWED, are read from PlayerPrefs in
    /// CanShowAnyInterstitial; nothing here writes them.
    /// </summary>
    public const string GAMES_SINCE_LAST_INTERSTITIAL = "games_since_last_interstitial";
    public const string CHALLENGES_SINCE_LAST_INTERSTITIAL = "challenges_since_last_interstitial";

    public const string NUMBER_OF_INTERSTITIALS_VIEWED = "number_of_interstitials_viewed";
    #endregion

    #region private variables
    /// <summary>
    /// Epoch-millisecond timestamps. At zero, each cooldown check subtracts nothing, so it passes
    /// until the matching event first sets the field.
    /// </summary>
    private static long m_timeOfLastChallengeInterstitial;
    private static long m_timeOfLastRewardAd;
    private static long m_timeSinceLastInterstitial;

    private static AdEvents.BasicEvent m_rewardAdShownHandler;
    #endregion

    protected override void Init()
    {
        // The handler is created only once and kept in a static field, so every Init reuses the
        // same delegate instance.
        if (m_rewardAdShownHandler == null) m_rewardAdShownHandler = new AdEvents.BasicEvent(UpdateLastRewardAdTime);
        AdEvents.RewardAdShown += m_rewardAdShownHandler;

        AdEvents.InterstitialAdShown += IncreaseInterstitialsWatched;
        AdEvents.CrossPromotionAdShown += IncreaseInterstitialsWatched;
    }

    private void IncreaseInterstitialsWatched()
    {
        // Records when the last interstitial or cross-promotion ad was shown, for the global
        // cooldown check in CanShowAnyInterstitial.
        m_timeSinceLastInterstitial = Date.GetEpochTimeMills();
    }

    public static void SetInterstialTimeChallenges(long time)
    {
        m_timeOfLastChallengeInterstitial = time;
    }

    public static bool CanShowAnyInterstitial()
    {
        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        long currentEpochTime = Date.GetEpochTimeMills();
        // Time.realtimeSinceStartup counts seconds since the app started, not since the level
        // began, so this is app uptime in milliseconds.
        long levelTimer = (long)(Time.realtimeSinceStartup * 1000);
        int gamesSinceLast = PlayerPrefs.GetInt(GameSettingsUtils.GAMES_SINCE_LAST_INTERSTITIAL, 0);
        int challengesSinceLast = PlayerPrefs.GetInt(GameSettingsUtils.CHALLENGES_SINCE_LAST_INTERSTITIAL, 0);
        int interstitialCounter = PlayerPrefs.GetInt(GameSettingsUtils.NUMBER_OF_INTERSTITIALS_VIEWED, 0);
        int sessions = SaveDataManager.GetInt("sessions_played");


        bool sufficientNumberOfGamesPlayed = gamesSinceLast >= gameSettings.maxGamesBetweenInterstitials;
        bool sufficientNumberOfChallegnesPlayed = challengesSinceLast >= gameSettings.maxChallengesBetweenInterstitials;
        // After the first session, only interstitialStartDelay applies. With sessions at 1,
        // levelTimer 30000 and firstTimeInterstitialStartDelay 60000, this is false whatever the
        // normal delay is.
        bool canShowInterstitialTime = levelTimer > gameSettings.interstitialStartDelay && (sessions > 1 || levelTimer > gameSettings.firstTimeInterstitialStartDelay);
        bool enoughTimeSinceChallenge = currentEpochTime - m_timeOfLastChallengeInterstitial > gameSettings.minTimeBetweenInterstitialChallenges;

        bool enoughTimeSinceRewardAd = currentEpochTime - m_timeOfLastRewardAd > gameSettings.rewardAdInterstitialCooldown;
        bool enoughTimeInbetweenAds = currentEpochTime - m_timeSinceLastInterstitial > gameSettings.interstitialGlobalCoolDown;
        

        // Endless levels are gated by games played; other levels by challenges played and the time
        // since the last challenge interstitial. A zero interstitial counter lets the first ever
        // interstitial skip the count requirement.
        if (LevelManager.Instance.IsCurrentLevelEndless())
        {
            return canShowInterstitialTime && (sufficientNumberOfGamesPlayed || interstitialCounter == 0) && enoughTimeSinceRewardAd && enoughTimeInbetweenAds;
        }
        else
        {
            return canShowInterstitialTime &&
                (sufficientNumberOfChallegnesPlayed || interstitialCounter == 0) &&
                enoughTimeSinceChallenge &&
                enoughTimeSinceRewardAd && enoughTimeInbetweenAds;
        }
    }

    public bool CanShowInterstitialAtLocation(string location)
    {

        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        InterstitialLocation[] interstitialLocationSettings = gameSettings.interstitialLocationSettings;


        // The global check runs first, and a null location list blocks every location. A location
        // absent from the list returns false, and if it appears more than once, any entry with
        // canShow allowed is enough.
        if (interstitialLocationSettings != null && CanShowAnyInterstitial())
        {
            for (int i = 0; i < interstitialLocationSettings.Length; i++)
            {
                if (interstitialLocationSettings[i].location == location && interstitialLocationSettings[i].canShow)
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Subscribed to AdEvents.RewardAdShown in Init, this starts the rewardAdInterstitialCooldown
    /// window.
    /// </summary>
    public static void UpdateLastRewardAdTime()
    {
        m_timeOfLastRewardAd = Date.GetEpochTimeMills();
    }

    public static bool ShouldGiveFreeContinue()
    {
        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        // A free reward is given only when the settings flag is on and ads are disabled. The other
        // ShouldGiveFree methods follow the same rule with their own flags.
        return gameSettings.noAdsGivesFreeContinue && !AdsManager.Instance.GetAdsEnabled();
    }

    public static bool ShouldGiveFreeSpout()
    {
        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        return gameSettings.noAdsGivesFreeSpout && !AdsManager.Instance.GetAdsEnabled();
    }

    public static bool ShouldGiveFreeBonusSpin()
    {
        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        return gameSettings.noAdsGivesFreeBonusSpin && !AdsManager.Instance.GetAdsEnabled();
    }

    public static bool ShouldGiveFreeChallengeSpout()
    {
        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        return gameSettings.noAdsGivesFreeChallengeSpout && !AdsManager.Instance.GetAdsEnabled();
    }
}
