using System;
using Core.Ads;
using UnityEngine;

namespace Kanga
{
    /// <summary>
    /// Lets AdsManager show a promotion banner in place of a network banner.
    /// </summary>
    public static class CrossPromotionBanner
    {
        private static CrossPromotionLocations s_location;

        public static void ConfigureCrossPromotionBannerAds(CrossPromotionLocations bannerLocation)
        {
            s_location = bannerLocation;
            AdsManager.Instance.SetCrossPromotionBannerDelegates(Show, CanShow, null);
        }

        private static bool CanShow()
        {
            return CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(s_location);
        }

        /// <summary>
        /// A shown banner stays until destroyed, so neither callback runs here.
        /// </summary>
        private static void Show(Action finishCallback, Action failCallback)
        {
            Debug.Log("Cross-promotion banner at " + s_location);
        }
    }
}
