/*
 * Defines a MonoBehaviour base class for an ad provider, with overridable methods for
 * interstitial, banner and rewarded-video ads and for consent, plus static events that report ad
 * outcomes. Every overridable method is a no-op or returns a fixed value, so a provider that
 * overrides nothing reports ads as ready and available but never shows anything. A subclass wires
 * in a real ad backend by overriding the methods it supports and calling the public on... methods
 * when the backend reports progress. Each of those methods invokes a static event, so the events
 * are shared by every provider instance, and each event takes at most one subscriber.
 */
using UnityEngine;

namespace Core.Ads
{
	/// <summary>
	/// Subclasses override only what they support; anything not overridden keeps the empty or fixed
	/// behaviour defined here.
	/// </summary>
	public class AdsProviderBase : MonoBehaviour
	{
		/// <summary>
		/// Does nothing by default; the parent object is passed through for subclasses that need
		/// it.
		/// </summary>
		public virtual void Init(GameObject parentObject) { }

		/// <summary>
		/// Unity calls these when the component is enabled or disabled, so a subclass can hook into
		/// backend callbacks here without declaring its own OnEnable or OnDisable.
		/// </summary>
		public virtual void OnEnable() { }
		public virtual void OnDisable() { }


		/// <summary>
		/// Does nothing by default, so no interstitial ready or load-failed event follows unless a
		/// subclass raises one.
		/// </summary>
		public virtual void LoadInterstitial()
		{
		}

		/// <summary>
		/// Returns true by default, so a caller that checks readiness before showing will go on to
		/// call showInterstitial, which also does nothing.
		/// </summary>
		public virtual bool isInterstitialReady()
		{
			return true;
		}

		public virtual void showInterstitial(string location)
		{
		}

		/// <summary>
		/// Returns false by default, meaning no placement is ever reported as capped.
		/// </summary>
		public virtual bool isInterstitialPlacementCapped(string location)
		{
			return false;
		}


		/// <summary>
		/// Reports every placement as available by default, whatever string is passed.
		/// </summary>
		public virtual bool isRewardedVideoAvailable(string location)
		{
			return true;
		}

		/// <summary>
		/// Does nothing by default, so no rewarded or closed event is raised and no reward is
		/// granted unless a subclass raises one.
		/// </summary>
		public virtual void showRewardedVideo(string location)
		{
		}
		// app lifecycle
		public virtual void onApplicationPause(bool isPaused)
		{
		}




    /// <summary>
    /// The banner methods below are empty unless a subclass overrides them.
    /// </summary>
    public virtual void loadBanner()
    {
    }

    /// <summary>
    /// Takes an AdsManager.BannerPosition value and ignores it unless overridden.
    /// </summary>
    public virtual void SetBannerPosition(AdsManager.BannerPosition pos)
    {}
		public virtual void destroyBanner()
		{
		}


    /// <summary>
    /// Empty by default; the consent flag is not stored anywhere in this class.
    /// </summary>
    public virtual void SetConsent(bool consented)
    {
    }



#region interstitial


		/// <summary>
		/// Backing delegate for the public event below. It is static, so every provider instance
		/// raises to the same subscriber. Because it is protected, a subclass can use += on it
		/// directly and skip the one-subscriber rule of the public accessors.
		/// </summary>
		protected static event System.Action _onInterstitialAdReadyEvent;
		/// <summary>
		/// Every public event in this class uses the same custom accessors: an add only takes
		/// effect while no handler is set, and a remove only takes effect when it passes the
		/// handler that is currently set.
		/// </summary>
		public static event System.Action onInterstitialAdReadyEvent
		{
			// A second subscriber is silently ignored. For example, if A subscribes and then B
			// subscribes, only A is called, and B is never stored.
			add { if (_onInterstitialAdReadyEvent == null) _onInterstitialAdReadyEvent += value; }
			// Removing any handler other than the stored one does nothing. Continuing the example,
			// removing B leaves A in place, while removing A clears the field so that a new
			// subscriber can be added.
			remove { if (_onInterstitialAdReadyEvent == value) _onInterstitialAdReadyEvent -= value; }
		}

		/// <summary>
		/// Subclasses call this to raise the event, because a field-like event can only be invoked
		/// from the class that declares it. If there is no subscriber, nothing happens.
		/// </summary>
		public void onInterstitialAdReady()
		{
			if (_onInterstitialAdReadyEvent != null)
				_onInterstitialAdReadyEvent();
		}

		/// <summary>
		/// Carries the provider's error text to the subscriber unchanged.
		/// </summary>
		protected static event System.Action<string> _onInterstitialAdLoadFailedEvent;
		public static event System.Action<string> onInterstitialAdLoadFailedEvent
		{
			add { if (_onInterstitialAdLoadFailedEvent == null) _onInterstitialAdLoadFailedEvent += value; }
			remove { if (_onInterstitialAdLoadFailedEvent == value) _onInterstitialAdLoadFailedEvent -= value; }
		}

		public void onInterstitialAdLoadFailed(string error)
		{
			if (_onInterstitialAdLoadFailedEvent != null)
				_onInterstitialAdLoadFailedEvent(error);
		}

		/// <summary>
		/// Follows the same one-subscriber pattern with no arguments, and is raised only when a
		/// subclass calls onInterstitialAdShowSucceeded.
		/// </summary>
		protected static event System.Action _onInterstitialAdShowSucceededEvent;
		public static event System.Action onInterstitialAdShowSucceededEvent
		{
			add { if (_onInterstitialAdShowSucceededEvent == null) _onInterstitialAdShowSucceededEvent += value; }
			remove { if (_onInterstitialAdShowSucceededEvent == value) _onInterstitialAdShowSucceededEvent -= value; }
		}

		public void onInterstitialAdShowSucceeded()
		{
			if (_onInterstitialAdShowSucceededEvent != null)
				_onInterstitialAdShowSucceededEvent();
		}

		/// <summary>
		/// Passes the show-failure error string through as given.
		/// </summary>
		protected static event System.Action<string> _onInterstitialAdShowFailedEvent;
		public static event System.Action<string> onInterstitialAdShowFailedEvent
		{
			add { if (_onInterstitialAdShowFailedEvent == null) _onInterstitialAdShowFailedEvent += value; }
			remove { if (_onInterstitialAdShowFailedEvent == value) _onInterstitialAdShowFailedEvent -= value; }
		}

		public void onInterstitialAdShowFailed(string error)
		{
			if (_onInterstitialAdShowFailedEvent != null)
				_onInterstitialAdShowFailedEvent(error);
		}

		/// <summary>
		/// Raised by onInterstitialAdClicked for interstitial clicks.
		/// </summary>
		protected static event System.Action _onInterstitialAdClickedEvent;
		public static event System.Action onInterstitialAdClickedEvent
		{
			add { if (_onInterstitialAdClickedEvent == null) _onInterstitialAdClickedEvent += value; }
			remove { if (_onInterstitialAdClickedEvent == value) _onInterstitialAdClickedEvent -= value; }
		}

		public void onInterstitialAdClicked()
		{
			if (_onInterstitialAdClickedEvent != null)
				_onInterstitialAdClickedEvent();
		}

		/// <summary>
		/// Raised by onInterstitialAdOpened, separate from the show-succeeded event.
		/// </summary>
		protected static event System.Action _onInterstitialAdOpenedEvent;
		public static event System.Action onInterstitialAdOpenedEvent
		{
			add { if (_onInterstitialAdOpenedEvent == null) _onInterstitialAdOpenedEvent += value; }
			remove { if (_onInterstitialAdOpenedEvent == value) _onInterstitialAdOpenedEvent -= value; }
		}

		public void onInterstitialAdOpened()
		{
			if (_onInterstitialAdOpenedEvent != null)
				_onInterstitialAdOpenedEvent();
		}

		/// <summary>
		/// Unlike the other interstitial events, closing passes a string, which is the adUnit
		/// argument of onInterstitialAdClosed.
		/// </summary>
		protected static event System.Action<string> _onInterstitialAdClosedEvent;
		public static event System.Action<string> onInterstitialAdClosedEvent
		{
			add { if (_onInterstitialAdClosedEvent == null) _onInterstitialAdClosedEvent += value; }
			remove { if (_onInterstitialAdClosedEvent == value) _onInterstitialAdClosedEvent -= value; }
		}

		public void onInterstitialAdClosed(string adUnit)
		{
			if (_onInterstitialAdClosedEvent != null)
				_onInterstitialAdClosedEvent(adUnit);
		}

#endregion


#region banner

		/// <summary>
		/// Banner events use the same static, one-subscriber pattern, so a banner listener and an
		/// interstitial listener never share a delegate.
		/// </summary>
		protected static event System.Action _onBannerAdLoadedEvent;
		public static event System.Action onBannerAdLoadedEvent
		{
			add { if (_onBannerAdLoadedEvent == null) _onBannerAdLoadedEvent += value; }
			remove { if (_onBannerAdLoadedEvent == value) _onBannerAdLoadedEvent -= value; }
		}

		public void onBannerAdLoaded()
		{
			if (_onBannerAdLoadedEvent != null)
				_onBannerAdLoadedEvent();
		}

		/// <summary>
		/// Passes the banner load error string through as given.
		/// </summary>
		protected static event System.Action<string> _onBannerAdLoadFailedEvent;
		public static event System.Action<string> onBannerAdLoadFailedEvent
		{
			add { if (_onBannerAdLoadFailedEvent == null) _onBannerAdLoadFailedEvent += value; }
			remove { if (_onBannerAdLoadFailedEvent == value) _onBannerAdLoadFailedEvent -= value; }
		}

		public void onBannerAdLoadFailed(string error)
		{
			if (_onBannerAdLoadFailedEvent != null)
				_onBannerAdLoadFailedEvent(error);
		}

		protected static event System.Action _onBannerAdClickedEvent;
		public static event System.Action onBannerAdClickedEvent
		{
			add { if (_onBannerAdClickedEvent == null) _onBannerAdClickedEvent += value; }
			remove { if (_onBannerAdClickedEvent == value) _onBannerAdClickedEvent -= value; }
		}

		public void onBannerAdClicked()
		{
			if (_onBannerAdClickedEvent != null)
				_onBannerAdClickedEvent();
		}

		/// <summary>
		/// The presented and dismissed events are raised separately, and nothing here pairs them
		/// up, so a subscriber must track state if it needs to.
		/// </summary>
		protected static event System.Action _onBannerAdScreenPresentedEvent;
		public static event System.Action onBannerAdScreenPresentedEvent
		{
			add { if (_onBannerAdScreenPresentedEvent == null) _onBannerAdScreenPresentedEvent += value; }
			remove { if (_onBannerAdScreenPresentedEvent == value) _onBannerAdScreenPresentedEvent -= value; }
		}

		public void onBannerAdScreenPresented()
		{
			if (_onBannerAdScreenPresentedEvent != null)
				_onBannerAdScreenPresentedEvent();
		}

		protected static event System.Action _onBannerAdScreenDismissedEvent;
		public static event System.Action onBannerAdScreenDismissedEvent
		{
			add { if (_onBannerAdScreenDismissedEvent == null) _onBannerAdScreenDismissedEvent += value; }
			remove { if (_onBannerAdScreenDismissedEvent == value) _onBannerAdScreenDismissedEvent -= value; }
		}

		public void onBannerAdScreenDismissed()
		{
			if (_onBannerAdScreenDismissedEvent != null)
				_onBannerAdScreenDismissedEvent();
		}

		/// <summary>
		/// Takes no arguments; it is raised only when a subclass calls onBannerAdLeftApplication.
		/// </summary>
		protected static event System.Action _onBannerAdLeftApplicationEvent;
		public static event System.Action onBannerAdLeftApplicationEvent
		{
			add { if (_onBannerAdLeftApplicationEvent == null) _onBannerAdLeftApplicationEvent += value; }
			remove { if (_onBannerAdLeftApplicationEvent == value) _onBannerAdLeftApplicationEvent -= value; }
		}

		public void onBannerAdLeftApplication()
		{
			if (_onBannerAdLeftApplicationEvent != null)
				_onBannerAdLeftApplicationEvent();
		}

#endregion


#region rewarded video

		/// <summary>
		/// Rewarded-video events follow the same pattern; some of them carry an AdPlacement or an
		/// availability flag.
		/// </summary>
		protected static event System.Action _onRewardedVideoAdOpenedEvent;
		public static event System.Action onRewardedVideoAdOpenedEvent
		{
			add { if (_onRewardedVideoAdOpenedEvent == null) _onRewardedVideoAdOpenedEvent += value; }
			remove { if (_onRewardedVideoAdOpenedEvent == value) _onRewardedVideoAdOpenedEvent -= value; }
		}

		public void onRewardedVideoAdOpened()
		{
			if (_onRewardedVideoAdOpenedEvent != null)
				_onRewardedVideoAdOpenedEvent();
		}

		/// <summary>
		/// The AdPlacement passed to onRewardedVideoAdRewarded reaches the single subscriber as is;
		/// nothing here checks it for null.
		/// </summary>
		protected static event System.Action<AdPlacement> _onRewardedVideoAdRewardedEvent;
		public static event System.Action<AdPlacement> onRewardedVideoAdRewardedEvent
		{
			add { if (_onRewardedVideoAdRewardedEvent == null) _onRewardedVideoAdRewardedEvent += value; }
			remove { if (_onRewardedVideoAdRewardedEvent == value) _onRewardedVideoAdRewardedEvent -= value; }
		}

		public void onRewardedVideoAdRewarded(AdPlacement adPlacement)
		{
			if (_onRewardedVideoAdRewardedEvent != null)
				_onRewardedVideoAdRewardedEvent(adPlacement);
		}

		/// <summary>
		/// Carries the new availability as a bool. It is independent of isRewardedVideoAvailable,
		/// which stays true unless overridden.
		/// </summary>
		protected static event System.Action<bool> _onRewardedVideoAvailabilityChangedEvent;
		public static event System.Action<bool> onRewardedVideoAvailabilityChangedEvent
		{
			add { if (_onRewardedVideoAvailabilityChangedEvent == null) _onRewardedVideoAvailabilityChangedEvent += value; }
			remove { if (_onRewardedVideoAvailabilityChangedEvent == value) _onRewardedVideoAvailabilityChangedEvent -= value; }
		}

		public void onRewardedVideoAvailabilityChanged( bool available )
		{
			if (_onRewardedVideoAvailabilityChangedEvent != null)
				_onRewardedVideoAvailabilityChangedEvent(available);
		}

		/// <summary>
		/// Closing passes no arguments, so a subscriber that needs the placement must get it from
		/// the rewarded or clicked event.
		/// </summary>
		protected static event System.Action _onRewardedVideoAdClosedEvent;
		public static event System.Action onRewardedVideoAdClosedEvent
		{
			add { if (_onRewardedVideoAdClosedEvent == null) _onRewardedVideoAdClosedEvent += value; }
			remove { if (_onRewardedVideoAdClosedEvent == value) _onRewardedVideoAdClosedEvent -= value; }
		}

		public void onRewardedVideoAdClosed()
		{
			if (_onRewardedVideoAdClosedEvent != null)
				_onRewardedVideoAdClosedEvent();
		}

		protected static event System.Action _onRewardedVideoAdStartedEvent;
		public static event System.Action onRewardedVideoAdStartedEvent
		{
			add { if (_onRewardedVideoAdStartedEvent == null) _onRewardedVideoAdStartedEvent += value; }
			remove { if (_onRewardedVideoAdStartedEvent == value) _onRewardedVideoAdStartedEvent -= value; }
		}

		public void onRewardedVideoAdStarted()
		{
			if (_onRewardedVideoAdStartedEvent != null)
				_onRewardedVideoAdStartedEvent();
		}

		/// <summary>
		/// Started and ended are raised separately by their own methods, and nothing here requires
		/// them to be called in order.
		/// </summary>
		protected static event System.Action _onRewardedVideoAdEndedEvent;
		public static event System.Action onRewardedVideoAdEndedEvent
		{
			add { if (_onRewardedVideoAdEndedEvent == null) _onRewardedVideoAdEndedEvent += value; }
			remove { if (_onRewardedVideoAdEndedEvent == value) _onRewardedVideoAdEndedEvent -= value; }
		}

		public void onRewardedVideoAdEnded()
		{
			if (_onRewardedVideoAdEndedEvent != null)
				_onRewardedVideoAdEndedEvent();
		}

		/// <summary>
		/// Passes both a numeric error code and an error string, in that order.
		/// </summary>
		protected static event System.Action<int, string> _onRewardedVideoAdShowFailedEvent;
		public static event System.Action<int, string> onRewardedVideoAdShowFailedEvent
		{
			add { if (_onRewardedVideoAdShowFailedEvent == null) _onRewardedVideoAdShowFailedEvent += value; }
			remove { if (_onRewardedVideoAdShowFailedEvent == value) _onRewardedVideoAdShowFailedEvent -= value; }
		}

		public void onRewardedVideoAdShowFailed(int errorCode, string error)
		{
			if (_onRewardedVideoAdShowFailedEvent != null)
				_onRewardedVideoAdShowFailedEvent(errorCode, error);
		}

		/// <summary>
		/// Carries the clicked AdPlacement, as the rewarded event does.
		/// </summary>
		protected static event System.Action<AdPlacement> _onRewardedVideoAdClickedEvent;
		public static event System.Action<AdPlacement> onRewardedVideoAdClickedEvent
		{
			add { if (_onRewardedVideoAdClickedEvent == null) _onRewardedVideoAdClickedEvent += value; }
			remove { if (_onRewardedVideoAdClickedEvent == value) _onRewardedVideoAdClickedEvent -= value; }
		}

		public void onRewardedVideoAdClicked(AdPlacement adPlacement)
		{
			if (_onRewardedVideoAdClickedEvent != null)
				_onRewardedVideoAdClickedEvent(adPlacement);
		}

#endregion
	}
}
