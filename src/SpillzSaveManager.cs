using System;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The player's active cup, endless best per cup and tutorial-tilt counters.
/// </summary>
public class SpillzSaveManager : MonoSingleton<SpillzSaveManager>
{
    private const string ACTIVE_CUP_KEY = "active_cup";
    private const string ACTIVE_CUP_AR_KEY = "active_cup_ar";
    private const string DEFAULT_CUP = "cup_regular";
    private const string ENDLESS_SCORE_KEY = "endless_best_";
    private const string TILT_ENDLESS_KEY = "ftue_tilt_endless";
    private const string TILT_CHALLENGE_KEY = "ftue_tilt_challenge";

    /// <summary>
    /// Reloads the challenge progress of every cup from the server.
    /// </summary>
    public void LoadFromServer(Action onDone)
    {
        MonoSingleton<ChallengesDataManager>.Instance.Download(onDone);
    }

    public string GetActiveCup(bool isAR = false)
    {
        return PlayerPrefs.GetString(isAR ? ACTIVE_CUP_AR_KEY : ACTIVE_CUP_KEY, DEFAULT_CUP);
    }

    public void SetActiveCup(bool isAR, bool unused, string cupId)
    {
        PlayerPrefs.SetString(isAR ? ACTIVE_CUP_AR_KEY : ACTIVE_CUP_KEY, cupId);
    }

    public int GetEndlessScore()
    {
        return GetEndlessScore(GetActiveCup());
    }

    public int GetEndlessScore(string cupId)
    {
        return SaveDataManager.GetInt(ENDLESS_SCORE_KEY, cupId, 0);
    }

    public void SetEndlessScore(int score)
    {
        SaveDataManager.SetInt(ENDLESS_SCORE_KEY, GetActiveCup(), score);
    }

    /// <summary>
    /// True while the endless tilt tutorial has been shown fewer than maxTimes, i.e. it should show.
    /// </summary>
    public bool HasViewedFtueTiltForEndless(int maxTimes)
    {
        return SaveDataManager.GetInt(TILT_ENDLESS_KEY, 0) < maxTimes;
    }

    public void FTUETiltViewedForEndless()
    {
        SaveDataManager.SetInt(TILT_ENDLESS_KEY, SaveDataManager.GetInt(TILT_ENDLESS_KEY, 0) + 1);
    }

    public bool HasViewedFtueTiltForChallenge(int maxTimes)
    {
        return SaveDataManager.GetInt(TILT_CHALLENGE_KEY, 0) < maxTimes;
    }

    public void FTUETiltViewedForChallenge()
    {
        SaveDataManager.SetInt(TILT_CHALLENGE_KEY, SaveDataManager.GetInt(TILT_CHALLENGE_KEY, 0) + 1);
    }
}
