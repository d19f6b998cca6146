/*
 * Static publish/subscribe hub for ad lifecycle notifications. Each Send method raises its
 * matching event, and listeners attach with += on the static events. Start and shown events carry
 * no data, while the availability events pass a single bool. A Send method with no listeners does
 * nothing, and handlers run synchronously on the caller's thread.
 */
namespace Core.Events
{
    public static class AdEvents
    {
        public delegate void BasicEvent();
        public delegate void AvailabilityEvent(bool available);

        public static event BasicEvent AdStartedShow;
        public static event BasicEvent AdShown;
        public static event BasicEvent RewardAdShown;
        public static event BasicEvent InterstitialAdShown;
        public static event BasicEvent CrossPromotionAdStartedShow;
        public static event BasicEvent CrossPromotionAdShown;
        /// <summary>
        /// These three events share one signature, so a single handler method can listen to
        /// overall, interstitial and reward availability at once.
        /// </summary>
        public static event AvailabilityEvent AdsAvailability;
        public static event AvailabilityEvent InterstitialAdAvailability;
        public static event AvailabilityEvent RewardAdAvailability;

        /// <summary>
        /// Subscriptions are static and outlive scenes, so a listener that is destroyed without
        /// unsubscribing is still invoked.
        /// </summary>
        public static void SendAdStartedShowEvent()
        {
            if (AdStartedShow != null) AdStartedShow();
        }

        public static void SendAdShownEvent()
        {
            if (AdShown != null) AdShown();
        }

        public static void SendRewardAdShownEvent()
        {
            if (RewardAdShown != null) RewardAdShown();
        }

        public static void SendInterstitialAdShownEvent()
        {
            if (InterstitialAdShown != null) InterstitialAdShown();
        }

        public static void SendCrossPromotionAdStartedShowEvent()
        {
            if (CrossPromotionAdStartedShow != null) CrossPromotionAdStartedShow();
        }

        public static void SendCrossPromotionAdShownEvent()
        {
            if (CrossPromotionAdShown != null) CrossPromotionAdShown();
        }

        public static void SendAdsAvailableEvent(bool available)
        {
            if (AdsAvailability != null) AdsAvailability(available);
        }

        public static void SendInterstitialAdAvailabilityEvent(bool available)
        {
            if (InterstitialAdAvailability != null) InterstitialAdAvailability(available);
        }

        public static void SendRewardAdAvailabilityEvent(bool available)
        {
            if (RewardAdAvailability != null) RewardAdAvailability(available);
        }
    }
}
