using System.Collections.Generic;
using Core.Utils;

namespace Kanga
{
    /// <summary>
    /// Says whether another game can be promoted. The game settings name no promoted games, so the
    /// list stays empty and no location shows a promotion.
    /// </summary>
    public class CrossPromotionManager : MonoSingleton<CrossPromotionManager>
    {
        private readonly List<string> m_promotedGames = new List<string>();

        public bool CanShowCrossPromotionAtLocation(CrossPromotionLocations location)
        {
            return m_promotedGames.Count > 0;
        }
    }
}
