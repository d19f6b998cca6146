/*
 * Each cup's list of stars is read once from a comma-separated PlayerPrefs string, cached, and
 * rewritten whole when a value improves. Local results arrive through SetLevelStars, which saves
 * the cup's full list and uploads it. Server results arrive through GotAdventureProgress, which
 * merges them with the same improve-only rule and saves without uploading. Init starts a download
 * for every cup on first use.
 */
using System;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Stars per cup and challenge level. A level's best is kept; -1 means not completed, and a
/// skipped level counts as completed with 0 stars. Kept per cup in the player prefs and sent to the
/// server, whose answer is merged in.
/// </summary>
public class ChallengesDataManager : MonoSingleton<ChallengesDataManager>, AdventureProgressServer.IDelegate
{
    private const string STARS_KEY = "challenge_stars_";
    private const int NOT_COMPLETED = -1;

    private readonly Dictionary<string, List<int>> m_stars = new Dictionary<string, List<int>>();
    private AdventureProgressServer m_server;
    private int m_pendingDownloads;
    private Action m_onDownloaded;

    protected override void Init()
    {
        m_server = new AdventureProgressServer(this);
        Download(null);
    }

    /// <summary>
    /// Asks the server for every cup's progress; onDone runs once all cups have answered.
    /// </summary>
    public void Download(Action onDone)
    {
        Cup[] cups = MonoSingleton<LevelManager>.Instance.GetCups();
        m_onDownloaded = onDone;
        // The counter is set to the number of cups and counted down once per answer; a new
        // Download replaces any callback still waiting.
        m_pendingDownloads = cups.Length;
        foreach (Cup cup in cups)
        {
            m_server.GetAdventureData(cup.Identifier);
        }
    }

    public void GotAdventureProgress(SpillzServerObjects.AdventureProgress playerProgress)
    {
        if (playerProgress != null && playerProgress.levelStars != null)
        {
            bool changed = false;
            for (int i = 0; i < playerProgress.levelStars.Length; ++i)
            {
                changed |= Improve(playerProgress.cupType, i, playerProgress.levelStars[i]);
            }
            if (changed)
            {
                Save(playerProgress.cupType);
            }
        }
        // Answers count down only while a callback is waiting, so the download started by Init
        // leaves the counter untouched.
        if (m_onDownloaded != null && --m_pendingDownloads <= 0)
        {
            Action onDone = m_onDownloaded;
            m_onDownloaded = null;
            onDone();
        }
    }

    public void GotAdventureFriendsProgress(SpillzServerObjects.AdventureProgress playerProgress)
    {
    }

    /// <summary>
    /// Zero stars count only when passed (a skipped level); the source is not kept.
    /// </summary>
    public void SetLevelStars(string cupId, int levelIndex, int source, int stars, bool passed = false)
    {
        // Zero stars pass only as a skip: on a level not yet completed, 0 beats -1 and marks it
        // done, while a real result replaces the stored value only when it is higher.
        if (levelIndex < 0 || (stars <= 0 && !passed) || !Improve(cupId, levelIndex, stars))
        {
            return;
        }
        Save(cupId);
        SpillzServerObjects.AdventureProgress progress = new SpillzServerObjects.AdventureProgress();
        progress.cupType = cupId;
        progress.levelStars = GetStars(cupId).ToArray();
        m_server.UpdateAdventureData(progress, cupId);
    }

    public int GetLevelStars(string cupId, int levelIndex)
    {
        List<int> stars = GetStars(cupId);
        // Levels never reached and the -1 marker both read as 0 stars.
        return levelIndex >= 0 && levelIndex < stars.Count ? Math.Max(0, stars[levelIndex]) : 0;
    }

    public int GetCompletedLevelCount(string cupId)
    {
        return GetStars(cupId).FindAll(stars => stars != NOT_COMPLETED).Count;
    }

    public int GetTotalStarsInRange(string cupId, int first, int last)
    {
        int total = 0;
        // Both ends are inclusive, and indices outside the list add 0.
        for (int i = first; i <= last; ++i)
        {
            total += GetLevelStars(cupId, i);
        }
        return total;
    }

    private bool Improve(string cupId, int levelIndex, int stars)
    {
        List<int> list = GetStars(cupId);
        // Padding with -1 keeps the indices aligned; for example [3] improved at index 2 with 1
        // star becomes [3,-1,1], stored as '3,-1,1'.
        while (list.Count <= levelIndex)
        {
            list.Add(NOT_COMPLETED);
        }
        if (stars <= list[levelIndex])
        {
            return false;
        }
        list[levelIndex] = stars;
        return true;
    }

    private List<int> GetStars(string cupId)
    {
        List<int> stars;
        if (!m_stars.TryGetValue(cupId, out stars))
        {
            stars = new List<int>();
            foreach (string value in PlayerPrefs.GetString(STARS_KEY + cupId, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // A stored entry that is not an integer makes int.Parse throw.
                stars.Add(int.Parse(value));
            }
            m_stars[cupId] = stars;
        }
        return stars;
    }

    private void Save(string cupId)
    {
        PlayerPrefs.SetString(STARS_KEY + cupId, string.Join(",", GetStars(cupId)));
    }
}
