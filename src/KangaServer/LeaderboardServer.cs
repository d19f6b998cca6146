using System.Collections;
using System.Collections.Generic;
using KangaObjects;

namespace KangaServer
{
    public class LeaderboardServer
    {
        public interface IDelegate
        {
            void LeaderboardSuccess(List<HighScoreObject> scores);

            void LeaderboardFail(Hashtable error);
        }
    }
}
