/*
 * Each enable sends a fresh leaderboard request with the widget itself as the delegate. Success
 * rebuilds the children as numbered text entries in the received order, and failure just clears
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using KangaObjects;
using KangaServer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Friends' leaderboard on the start screen; its children are the entries, fetched on each show.
/// </summary>
public class RankingWidget : MonoBehaviour, LeaderboardServer.IDelegate
{
    private void OnEnable()
    {
        new LeaderboardServer(this).RequestLeaderboard();
    }

    public void CleanUp()
    {
        // Destroy takes effect at the end of the frame, so the old entries still exist next to the
        // new ones until then.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public void LeaderboardSuccess(List<HighScoreObject> scores)
    {
        CleanUp();
        for (int i = 0; i < scores.Count; ++i)
        {
            Text entry = new GameObject("Entry" + (i + 1)).AddComponent<Text>();
            entry.transform.SetParent(transform, false);
            // For example, the first score of 120 by a player "Sam" reads "1. Sam 120".
            entry.text = (i + 1) + ". " + scores[i].name + " " + scores[i].score;
        }
    }

    public void LeaderboardFail(Hashtable error)
    {
        CleanUp();
    }
}
