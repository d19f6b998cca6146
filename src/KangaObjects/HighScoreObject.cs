/*
 * One leaderboard entry, a name and a score, filled from the server response by LeaderboardServer.
 */
namespace KangaObjects
{
    public class HighScoreObject
    {
        public int score;
        public string name;
    }
}
