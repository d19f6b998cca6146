/*
 * Queues a GET /leaderboard request on SpillzServer and handles the reply in OnScores. OnScores
 * reads hits by index until one comes back null, sorts them by score from highest to lowest and
 * passes the list to the delegate. Failures go straight to the delegate's LeaderboardFail.
 */
using System.Collections;
using System.Collections.Generic;
using Evrario;
using KangaObjects;

namespace KangaServer
{
    /// <summary>
    /// Asks the game server for the leaderboard and hands the scores, best first, to its delegate.
    /// </summary>
    public class LeaderboardServer
    {
        public interface IDelegate
        {
            void LeaderboardSuccess(List<HighScoreObject> scores);

            void LeaderboardFail(Hashtable error);
        }

        private readonly IDelegate m_delegate;

        public LeaderboardServer(IDelegate listener)
        {
            m_delegate = listener;
        }

        public void RequestLeaderboard()
        {
            Request request = new Request { method = "GET", endpoint = "/leaderboard" };
            // The failure handler is the delegate's own method, so errors reach the listener
            // without passing through this class.
            SpillzServer.Instance.QueueRequest(request, string.Empty, m_delegate.LeaderboardFail, OnScores, null, 0L);
        }

        private void OnScores(ResponseObjectHandler response)
        {
            List<HighScoreObject> scores = new List<HighScoreObject>();
            // Each next index is the current list length, so hits 0, 1, 2 and on are read until
            // the first null. An empty response gives an empty list, which is still reported as
            // success.
            for (HighScoreObject hit = response.GetHitFromIndex<HighScoreObject>(0); hit != null; hit = response.GetHitFromIndex<HighScoreObject>(scores.Count))
            {
                scores.Add(hit);
            }
            // Comparing b to a puts higher scores first, so 5, 12, 8 become 12, 8, 5. List.Sort is
            // not stable, so equal scores can end up in any order.
            scores.Sort((a, b) => b.score.CompareTo(a.score));
            m_delegate.LeaderboardSuccess(scores);
        }
    }
}
