/*
 * Stores the interstitial and boot locations and registers Show, CanShow and IsCoolingDown with
 * AdsManager. ConfigureCrossPromotionAds must run before TryShowBootPromotionInterstitial, or the
 * boot location is still the enum default, FEATURED. Show only logs and runs the close callback at
 * once.
 */
using System;
using Core.Ads;
using UnityEngine;

namespace Kanga
{
    /// <summary>
    /// Lets AdsManager offer a promotion in place of a network interstitial, and at boot.
    /// </summary>
    public static class CrossPromotionInterstitialPopup
    {
        private static CrossPromotionLocations s_interstitialLocation;
        private static CrossPromotionLocations s_bootLocation;

        public static void ConfigureCrossPromotionAds(CrossPromotionLocations interstitialLocation, CrossPromotionLocations bootLocation)
        {
            s_interstitialLocation = interstitialLocation;
            s_bootLocation = bootLocation;
            AdsManager.Instance.SetCrossPromotionInterstialDelegates(Show, CanShow, null, IsCoolingDown);
        }

        public static void TryShowBootPromotionInterstitial()
        {
            if (CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(s_bootLocation))
            {
                // The boot prompt has no close callback, and the location is passed as the enum's
                // name, for example "BOOT_INTERS".
                Show(null, s_bootLocation.ToString());
            }
        }

        private static bool CanShow()
        {
            return CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(s_interstitialLocation);
        }

        private static bool IsCoolingDown()
        {
            // Always reports no cooldown.
            return false;
        }

        private static void Show(Action closeCallback, string location)
        {
            Debug.Log("Cross-promotion interstitial at " + location);
            // The null check is needed because the boot path passes no callback.
            if (closeCallback != null)
            {
                closeCallback();
            }
        }
    }
}
