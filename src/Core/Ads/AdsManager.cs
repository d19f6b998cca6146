/*
 * Coordinates interstitial, rewarded-video and banner ads on top of a single ad provider
 * component, and gates them on purchase state, game-supplied delegates and a timed ad-free window.
 * Calls such as TryToShowInterstitial, ShowUserRequestedAd and LoadBanner start an ad and store
 * its callback and location in fields. The provider's events later come back through the private
 * handlers, which consume those fields, fire analytics and finish the caller's callback. Audio is
 * muted while any ad is open and restored from a saved flag afterwards. Cross-promotion
 * interstitials and banners are optional alternatives supplied by the game through delegates.
 */
using System.Collections;
using Core.Events;
using UnityEngine;

using System;
using Core.Analytics;
using Core.Audio;
using Core.Notification;
using Core.Utils;
using Kanga;
using Kanga.Market;

namespace Core.Ads
{
	public class AdsManager : MonoSingleton<AdsManager>
	{
		/// <summary>
		/// Created in Init; every provider call in this class goes through this instance.
		/// </summary>
		private AdsProviderBase m_adsProvider;

		private const float REWARD_FAILED_WAIT = 2f;
		private const float AD_RELOAD_WAIT_TIME = 5;
		private const int ERROR_CODE_NO_INTERNET = 520;

		private ScreenOrientation m_lastOrientation = ScreenOrientation.Portrait;

		private System.Action<VideoResult> m_userRequestedVideoCallback = null;
		private System.Action m_interstitialCallback = null;

		/// <summary>
		/// Cleared once the no-ads product is owned; when false, interstitials and banners are
		/// refused and the banner is destroyed.
		/// </summary>
		private bool m_adsEnabled = true;

		private bool m_bannerAdsEnabled = true;

		/// <summary>
		/// Audio state captured by OnAdStarted so OnAdFinished can put it back.
		/// </summary>
		private bool m_wasAudioEnabled;
		private bool m_adStarted;

		private string m_currentInterstitialLocation;

		/// <summary>
		/// Rewarded and closed events can arrive in either order; these two flags record which one
		/// came first so the second can settle the callback.
		/// </summary>
		private bool m_rewardAdRewarded;
		private bool m_rewardAdClosed;

		private bool m_crossPromotionInterstitialActive;

		private string m_currentAdRewardLocation;

		/// <summary>
		/// Epoch milliseconds at which the ad-free window ends; zero or less means no window.
		/// </summary>
		private long m_freeNoAdsEndTime = 0;

		/// <summary>
		/// Banner retry delay in seconds; doubles after each failed retry and resets to the base
		/// value on a successful load.
		/// </summary>
		private float m_adReloadTime = AD_RELOAD_WAIT_TIME;

		/// <summary>
		/// Set while a banner request or cross-promotion banner is in flight so LoadBanner does not
		/// start a second one.
		/// </summary>
		private bool m_bannerLoadingOrShowing;
		private bool m_bannerLoaded;

		public delegate bool CanShowIntersitialAtLocation(string location);

		/// <summary>
		/// When left null, TryToShowInterstitial never shows an interstitial.
		/// </summary>
		private CanShowIntersitialAtLocation m_canShowIntersitialAtLocation;

		public delegate void ShowCrossPromotionInterisital(Action closeCallback, string location);

		private ShowCrossPromotionInterisital m_showCrossPromotionIntersitial;

		public delegate bool CanShowCrossPromotionInterisital();

		private CanShowCrossPromotionInterisital m_canShowCrossPromotionIntersitial;

		public delegate void CrossPromotionInterstitialOtherAdsShown();

		private CrossPromotionInterstitialOtherAdsShown m_crossPromotionIntersitialOtherAddShown;

		public delegate bool IsCrossPromoInterstitialCoolingDown();

		private IsCrossPromoInterstitialCoolingDown m_isCrossPromotionInterstittialCoolingDown;

		public delegate void ShowCrossPromotionBanner(Action finishCallback, Action failCallback);

		private ShowCrossPromotionBanner m_showCrossPromotionBanner;

		public delegate bool CanShowCrossPromotionBanner();

		private CanShowCrossPromotionBanner m_canShowCrossPromotionBanner;

		public delegate void DestroyCrossPromotionBanner();

		private DestroyCrossPromotionBanner m_destroyCrossPromotionBanner;

		public enum BannerPosition
		{
			TOP = 1,
			BOTTOM = 2,
		}

		public enum VideoResult
		{
			Failed = 0,
			FailedNoInternet = 1,
			Skipped = 2,
			Finished = 3,
		}

		public void SetCanShowIntersitialAtLocationDelegate(
			CanShowIntersitialAtLocation canShowIntersitialAtLocationDelegate)
		{
			m_canShowIntersitialAtLocation = canShowIntersitialAtLocationDelegate;
		}

		public void SetCrossPromotionInterstialDelegates(ShowCrossPromotionInterisital showCrossPromotionDelegate,
			CanShowCrossPromotionInterisital canShowCrossPromotionInterstitial,
			CrossPromotionInterstitialOtherAdsShown otherAdShown,
			IsCrossPromoInterstitialCoolingDown isCrossPromotionInterstitialCoolingDown)
		{
			m_showCrossPromotionIntersitial = showCrossPromotionDelegate;
			m_canShowCrossPromotionIntersitial = canShowCrossPromotionInterstitial;
			m_crossPromotionIntersitialOtherAddShown = otherAdShown;
			m_isCrossPromotionInterstittialCoolingDown = isCrossPromotionInterstitialCoolingDown;
		}

		public void SetCrossPromotionBannerDelegates(ShowCrossPromotionBanner showCrossPromoBanner,
			CanShowCrossPromotionBanner canShowCrossPromoBanner,
			DestroyCrossPromotionBanner destroyCrossPromoBanner)
		{
			m_showCrossPromotionBanner = showCrossPromoBanner;
			m_canShowCrossPromotionBanner = canShowCrossPromoBanner;
			m_destroyCrossPromotionBanner = destroyCrossPromoBanner;
		}

		protected override void Init()
		{
			// The provider is attached as a component on the manager's own GameObject.
			m_adsProvider = gameObject.AddComponent<AdsProviderBase>();
			// The provider's events are static and keep only their first listener, so each one
			// is routed to whichever AdsManager is current.
			AdsProviderBase.onInterstitialAdReadyEvent += () => Instance.InterstitialReadyEvent();
			AdsProviderBase.onInterstitialAdLoadFailedEvent += e => Instance.InterstitialLoadFailedEvent(e);
			AdsProviderBase.onInterstitialAdShowSucceededEvent += () => Instance.InterstitialShowSuccessEvent();
			AdsProviderBase.onInterstitialAdShowFailedEvent += e => Instance.InterstitialShowFailEvent(e);
			AdsProviderBase.onInterstitialAdClickedEvent += () => Instance.InterstitialAdClickedEvent();
			AdsProviderBase.onInterstitialAdOpenedEvent += () => Instance.InterstitialAdOpenedEvent();
			AdsProviderBase.onInterstitialAdClosedEvent += u => Instance.InterstitialAdClosedEvent(u);
			AdsProviderBase.onBannerAdLoadedEvent += () => Instance.BannerAdLoadedEvent();
			AdsProviderBase.onBannerAdLoadFailedEvent += e => Instance.BannerAdLoadFailedEvent(e);
			AdsProviderBase.onBannerAdClickedEvent += () => Instance.BannerAdClickedEvent();
			AdsProviderBase.onBannerAdScreenDismissedEvent += () => Instance.BannerAdScreenDismissedEvent();
			AdsProviderBase.onRewardedVideoAdOpenedEvent += () => Instance.RewardedVideoAdOpenedEvent();
			AdsProviderBase.onRewardedVideoAdRewardedEvent += p => Instance.RewardedVideoAdRewardedEvent(p);
			AdsProviderBase.onRewardedVideoAvailabilityChangedEvent += a => Instance.RewardedVideoAvailabilityChangedEvent(a);
			AdsProviderBase.onRewardedVideoAdClosedEvent += () => Instance.RewardedVideoAdClosedEvent();
			AdsProviderBase.onRewardedVideoAdShowFailedEvent += (c, e) => Instance.RewardedVideoAdShowFailedEvent(c, e);
			AdsProviderBase.onRewardedVideoAdClickedEvent += p => Instance.RewardedVideoClickedEvent(p);
		}
				

		private bool DefaultCrossPromotionCall()
		{
			return false;
		}

		private void HandleProductsFetched()
		{
			// A purchase of the no-ads product disables ads before the banner is requested, so
			// LoadBanner takes its destroy branch.
			SetAdsEnabled(!ProductManager.Instance.HasPurchasedNoAds());
			LoadBanner();
		}

		private void HandleInventoryFetched()
		{
			SetAdsEnabled(!ProductManager.Instance.HasPurchasedNoAds());
			LoadBanner();
		}

		
		protected override void Start()
		{
			base.Start();
			// Ads start disabled if the no-ads product is already owned.
			SetAdsEnabled(!ProductManager.Instance.HasPurchasedNoAds());
		}

		public void EnableBannerAds(bool enabled)
		{
			if (enabled != m_bannerAdsEnabled)
			{
				m_bannerAdsEnabled = enabled;
			}
		}

		public AdsProviderBase GetAdProvider()
		{
			return m_adsProvider;
		}

		public bool AreBannerAdsEnabled()
		{
			return m_bannerAdsEnabled;
		}

		protected override void OnEnable()
		{
		}

		protected override void OnDisable()
		{
			m_adsProvider.OnDisable();
		}
		
		protected override void Awake()
		{
			base.Awake();
			// Runs with m_lastOrientation still at its Portrait default.
			LockScreen();
		}

		public bool IsCrossPromotionInterstitialActive()
		{
			return m_crossPromotionInterstitialActive;
		}

		public void LoadInterstitial()
		{
		}

		public bool IsInterstitialReady()
		{
			return m_adsProvider.isInterstitialReady();
		}

		/// <summary>
		/// Returns true only when an ad actually began; onFinish is then deferred to the close,
		/// fail or cross-promotion finish path. On every false return, onFinish runs before
		/// returning.
		/// </summary>
		public bool TryToShowInterstitial(string location, Action onFinish = null)
		{
			
			// All four gates must pass: ads enabled, a location delegate set and approving, and no
			// active ad-free window.
			if (m_adsEnabled && m_canShowIntersitialAtLocation != null && m_canShowIntersitialAtLocation(location) && !DoesUserHaveFreeAdTime())
			{
				// An empty location skips the provider's placement cap check.
				if (string.IsNullOrEmpty(location) ||
					!m_adsProvider.isInterstitialPlacementCapped(location))
				{
					m_currentInterstitialLocation = location;

					// Both readiness checks are taken before any load is started, so an ad loaded
					// here is only used on a later call.
					bool readyToShowCrossPromotion = m_canShowCrossPromotionIntersitial();
					bool readyToShowNormalInterstitial = m_adsProvider.isInterstitialReady();

					
					if (!readyToShowNormalInterstitial)
					{
						 m_adsProvider.LoadInterstitial();
					}

					// A cross-promotion interstitial wins when it is ready and not cooling down;
					// otherwise the provider's interstitial is used if ready.
					if ((readyToShowCrossPromotion && !m_isCrossPromotionInterstittialCoolingDown()) || readyToShowNormalInterstitial)
					{
						

						if (readyToShowCrossPromotion && !m_isCrossPromotionInterstittialCoolingDown())
						{
							m_crossPromotionInterstitialActive = true;

							AdEvents.SendCrossPromotionAdStartedShowEvent();

							m_showCrossPromotionIntersitial(delegate()
							{
								CrossPromotionFinished(onFinish);
							}, location);
						}
						else
						{
							// Stored so the provider's close or failure events can run it later.
							m_interstitialCallback = onFinish;
							m_adsProvider.showInterstitial(location);
							AnalyticUAEvents.TryToSendEventYAdsWatchedInXHours();
							AnalyticUAEvents.TryToSendEventYInterAdsWatchedInXHours();
							if (m_crossPromotionIntersitialOtherAddShown != null)
							{
								// Lets the cross-promotion logic know that a regular interstitial
								// was shown.
								m_crossPromotionIntersitialOtherAddShown();
							}
						}

						AdEvents.SendAdStartedShowEvent();
						return true;
					}
				}
			}

			// Reports the case where the gates passed but the provider had no interstitial loaded.
			if (m_canShowIntersitialAtLocation != null && m_canShowIntersitialAtLocation(location)
			                                           && m_adsEnabled &&
			                                           !DoesUserHaveFreeAdTime() &&
			                                           !m_adsProvider.isInterstitialReady())
			{
				Dispatcher.SendEvent("ad_interstitial_not_loaded", "location", location);
			}
			
			if (onFinish != null)
				onFinish();

			return false;
		}

		/// <summary>
		/// Runs when the game's cross-promotion interstitial closes; clears the active flag before
		/// the caller's callback so it sees the ad as finished.
		/// </summary>
		private void CrossPromotionFinished(Action action)
		{
			m_crossPromotionInterstitialActive = false;

			AdEvents.SendCrossPromotionAdShownEvent();

			if (action != null)
			{
				action();
			}
		}

		public bool CanShowUserRequestedAd(string location = null)
		{
			return true;
		}

		/// <summary>
		/// Starts a rewarded video; the stored callback later receives Finished, Skipped, Failed or
		/// FailedNoInternet from the reward, close and failure handlers.
		/// </summary>
		public void ShowUserRequestedAd(System.Action<VideoResult> onFinish, string location)
		{
			m_currentAdRewardLocation = location;

			Dispatcher.SendEvent("ad_reward_displayed", "location", m_currentAdRewardLocation);

			// Muting here, before the provider opens the ad, keeps game audio off while the video
			// loads.
			OnAdStarted();
			m_userRequestedVideoCallback = onFinish;

			AdEvents.SendAdStartedShowEvent();
			 m_adsProvider.showRewardedVideo(location);
			AnalyticUAEvents.TryToSendEventYAdsWatchedInXHours();
			AnalyticUAEvents.TryToSendEventYRewardAdsWatchedInXHours();
		}

		private void OnApplicationPause(bool isPaused)
		{
		}

		public bool GetAdsEnabled()
		{
			return m_adsEnabled;
		}

		/// <summary>
		/// Broadcasts the new availability so listeners can update, and tears the banner down when
		/// ads are turned off.
		/// </summary>
		private void SetAdsEnabled(bool enabled)
		{
			m_adsEnabled = enabled;

			AdEvents.SendAdsAvailableEvent(m_adsEnabled);

			if (!m_adsEnabled)
			{
				DestroyBanner();
			}
		}

		public void OnPurchasedNoAds()
		{
			SetAdsEnabled(false);
		}

		/// <summary>
		/// The guard makes repeated calls harmless: both ShowUserRequestedAd and the opened event
		/// call this, and a second capture would save the already-muted state and leave audio off
		/// afterwards.
		/// </summary>
		public void OnAdStarted()
		{
			if (m_adStarted)
			{
				return;
			}

			m_adStarted = true;
			m_wasAudioEnabled = AudioManager.Instance.AudioEnabled;
			AudioManager.Instance.SetAudioEnable(false);
		}

		/// <summary>
		/// Does nothing unless OnAdStarted ran, so close and failure events arriving together
		/// restore audio only once.
		/// </summary>
		public void OnAdFinished()
		{
			if (!m_adStarted)
			{
				return;
			}

			m_adStarted = false;
			AudioManager.Instance.SetAudioEnable(m_wasAudioEnabled);
			// Music is also unpaused in addition to restoring the enabled flag.
			AudioManager.Instance.UnpauseChannel(AudioChannels.music);
		}

		/// <summary>
		/// Saves the current orientation so LockScreen can return to it after the ad allows
		/// landscape rotation.
		/// </summary>
		public void UnlockScreen()
		{
			m_lastOrientation = Screen.orientation;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToLandscapeLeft = true;
		}

		public void LockScreen()
		{
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToLandscapeLeft = false;
			Screen.orientation = m_lastOrientation;
		}

		public void SetConsent(bool consented)
		{
			// Any exception thrown by the provider while setting consent is discarded and does not
			// reach the caller.
			try
			{
				m_adsProvider.SetConsent(consented);
			}
			catch
			{
				
			}
		}

		/// <summary>
		/// Requests at most one banner at a time; a cross-promotion banner is preferred when the
		/// game says it can show one.
		/// </summary>
		public void LoadBanner()
		{
			if (m_adsEnabled && m_bannerAdsEnabled && !DoesUserHaveFreeAdTime())
			{
				if (!m_bannerLoadingOrShowing)
				{
					// An already loaded banner is destroyed before a new one is requested.
					if (m_bannerLoaded)
					{
						DestroyBanner();
					}
					
					if (m_canShowCrossPromotionBanner())
						m_showCrossPromotionBanner(BannerDisplayedSuccess,
							FailedLoadCrossPromoBanner);
					else
						m_adsProvider.loadBanner();
						
						
					// Cleared again by BannerDisplayedSuccess, FailedLoadCrossPromoBanner or
					// FailedLoadBanner.
					m_bannerLoadingOrShowing = true;
				}
			}
			else
			{
				DestroyBanner();
			}
		}

		public void SetBannerPosition(BannerPosition pos)
		{
			m_adsProvider.SetBannerPosition(pos);
		}

		public void DestroyBanner()
		{
		}

		/// <summary>
		/// Clears the in-flight flag and immediately requests the next banner, so banners keep
		/// cycling.
		/// </summary>
		void BannerDisplayedSuccess()
		{
			m_bannerLoadingOrShowing = false;
			LoadBanner();
		}

		void FailedLoadCrossPromoBanner()
		{
			m_bannerLoadingOrShowing = false;
			LoadBanner();
		}

		/// <summary>
		/// Schedules a delayed retry instead of retrying at once; the delay grows in
		/// WaitLoadBanner.
		/// </summary>
		void FailedLoadBanner()
		{
			m_bannerLoadingOrShowing = false;
			StopCoroutine(WaitLoadBanner());
			StartCoroutine(WaitLoadBanner());
		}

		private IEnumerator WaitLoadInterstitial()
		{
			yield return new WaitForSeconds(AD_RELOAD_WAIT_TIME);

			LoadInterstitial();
		}

		/// <summary>
		/// With the base delay of 5 seconds, consecutive failures retry after 5, 10, 20 and 40
		/// seconds until BannerAdLoadedEvent resets the delay.
		/// </summary>
		private IEnumerator WaitLoadBanner()
		{
			yield return new WaitForSeconds(m_adReloadTime);

			m_adReloadTime *= 2;

			LoadBanner();
		}

		/// <summary>
		/// If the close event came without a reward, the reward still has 2 seconds to arrive; only
		/// if the closed flag is still set after that is the video reported as Skipped.
		/// </summary>
		private IEnumerator WaitRewardAdSkipped()
		{
			yield return new WaitForSeconds(REWARD_FAILED_WAIT);

			if (m_rewardAdClosed && m_userRequestedVideoCallback != null)
			{
				m_userRequestedVideoCallback(VideoResult.Skipped);
				m_userRequestedVideoCallback = null;
				m_rewardAdRewarded = false;
				m_rewardAdClosed = false;

				Dispatcher.SendEvent("ad_reward_skipped", "location", m_currentAdRewardLocation);
			}
		}

		/// <summary>
		/// Extends an active window, or starts one from now. For example, with no window and
		/// timeToAdd 60000 at epoch time T, the end becomes T + 60000 ms; a second call of 30000
		/// moves it to T + 90000.
		/// </summary>
		public void GiveFreeNoAdsTime(long timeToAdd)
		{
			if (m_freeNoAdsEndTime > 0)
			{
				m_freeNoAdsEndTime += timeToAdd;
			}
			else
			{
				m_freeNoAdsEndTime = timeToAdd + m_freeNoAdsEndTime + Date.GetEpochTimeMills();
			}

			// Re-evaluates the banner, which is destroyed while the window is active.
			LoadBanner();
		}

		/// <summary>
		/// Overwrites the end time directly with epoch milliseconds, for example from saved state;
		/// it does not reload the banner.
		/// </summary>
		public void SetFreeNoAdsTime(long time)
		{
			m_freeNoAdsEndTime = time;
		}

		public long GetFreeNoAdsTime()
		{
			return m_freeNoAdsEndTime;
		}

		public bool DoesUserHaveFreeAdTime()
		{
			if (m_freeNoAdsEndTime <= 0)
			{
				return false;
			}

			// The window includes its end instant: when the current time equals the end time, ads
			// are still suppressed.
			long currentTime = Date.GetEpochTimeMills();
			if (currentTime <= m_freeNoAdsEndTime)
			{
				return true;
			}

			// Once the window has passed it is cleared and a banner is requested.
			m_freeNoAdsEndTime = 0;
			LoadBanner();
			return true;
		}

		private void InterstitialReadyEvent()
		{
			AdEvents.SendInterstitialAdAvailabilityEvent(true);
		}

		/// <summary>
		/// Runs and clears any pending interstitial callback, then waits 5 seconds before
		/// LoadInterstitial is called again.
		/// </summary>
		private void InterstitialLoadFailedEvent(string error)
		{
			if (m_interstitialCallback != null)
			{
				m_interstitialCallback();
				m_interstitialCallback = null;
			}

			StartCoroutine(WaitLoadInterstitial());
		}

		private void InterstitialShowSuccessEvent()
		{
			Dispatcher.SendEvent("ad_interstitial_displayed", "location", m_currentInterstitialLocation);
		}

		/// <summary>
		/// Also restores audio, since a failed show will not send a close event.
		/// </summary>
		private void InterstitialShowFailEvent(string error)
		{
			if (m_interstitialCallback != null)
			{
				m_interstitialCallback();
				m_interstitialCallback = null;
			}

			LoadInterstitial();
			OnAdFinished();
			Dispatcher.SendEvent("ad_interstitial_show_failed",
				new Dispatcher.Param("location", m_currentInterstitialLocation),
				new Dispatcher.Param("ads_provider_error", error));
		}

		private void InterstitialAdClickedEvent()
		{
			Dispatcher.SendEvent("ad_interstitial_clicked", "location", m_currentInterstitialLocation);

			AnalyticUAEvents.TryToSendEventYAdsClickedInXHours();
		}

		private void InterstitialAdOpenedEvent()
		{
			Dispatcher.SendEvent("AdWatched");
			OnAdStarted();
		}

		/// <summary>
		/// Audio is restored before the caller's callback so the game resumes with sound in its
		/// prior state.
		/// </summary>
		private void InterstitialAdClosedEvent(string adUnit)
		{
			OnAdFinished();
			if (m_interstitialCallback != null)
			{
				m_interstitialCallback();
				m_interstitialCallback = null;
			}

			
			LoadInterstitial();

			Dispatcher.SendEvent("ad_interstitial_closed", "location", m_currentInterstitialLocation);
			AdEvents.SendInterstitialAdShownEvent();
			AdEvents.SendAdShownEvent();
		}

		/// <summary>
		/// Resets the retry backoff after any successful load.
		/// </summary>
		private void BannerAdLoadedEvent()
		{
			m_bannerLoaded = true;
			m_adReloadTime = AD_RELOAD_WAIT_TIME;
			if (!m_bannerAdsEnabled)
			{
				//We got a banner after we cancelled all loading attempts, destroy it and do nothing
				m_adsProvider.destroyBanner();
				m_bannerLoaded = false;
			}
		}

		private void BannerAdLoadFailedEvent(string error)
		{
			FailedLoadBanner();
		}

		private void BannerAdClickedEvent()
		{
			Dispatcher.SendEvent("ad_banner_clicked");
		}

		private void BannerAdScreenPresentedEvent()
		{
		}

		/// <summary>
		/// Treats the dismissal as the end of a display cycle and requests the next banner.
		/// </summary>
		private void BannerAdScreenDismissedEvent()
		{
			BannerDisplayedSuccess();
		}

		private void BannerAdLeftApplicationEvent()
		{
		}

		private void RewardedVideoAdOpenedEvent()
		{
			OnAdStarted();
		}

		/// <summary>
		/// Settles the reward only if the reward event already arrived; otherwise waits for it
		/// through WaitRewardAdSkipped.
		/// </summary>
		private void RewardedVideoAdClosedEvent()
		{
			OnAdFinished();

			Dispatcher.SendEvent("ad_reward_closed", "location", m_currentAdRewardLocation);

			if (m_userRequestedVideoCallback != null)
			{
				if (m_rewardAdRewarded)
				{
					Dispatcher.SendEvent("AdWatched");
					m_userRequestedVideoCallback(VideoResult.Finished);
					m_userRequestedVideoCallback = null;
					m_rewardAdRewarded = false;
				}
				else
				{
					m_rewardAdClosed = true;
					StartCoroutine(WaitRewardAdSkipped());
				}
			}

			AdEvents.SendRewardAdShownEvent();
			AdEvents.SendAdShownEvent();
		}

		private void RewardedVideoStartEvent()
		{
		}

		private void RewardedVideoEndEvent()
		{
		}

		/// <summary>
		/// Mirrors RewardedVideoAdClosedEvent: if the close already happened, this reports Finished
		/// and clears the flag so the pending skip check does nothing.
		/// </summary>
		private void RewardedVideoAdRewardedEvent(AdPlacement placement)
		{
			Dispatcher.SendEvent("ad_reward_rewarded", "location", m_currentAdRewardLocation);

			if (m_userRequestedVideoCallback != null)
			{
				if (m_rewardAdClosed)
				{
					Dispatcher.SendEvent("AdWatched");
					m_userRequestedVideoCallback(VideoResult.Finished);
					m_userRequestedVideoCallback = null;
					m_rewardAdClosed = false;
				}
				else
				{
					m_rewardAdRewarded = true;
				}
			}
		}

		/// <summary>
		/// The message joins code and text with no separator, so code 520 with text "x" gives
		/// "520x".
		/// </summary>
		private void RewardedVideoAdShowFailedEvent(int errorCode, string error)
		{
			Dispatcher.SendEvent("ad_reward_failed",
				new Dispatcher.Param("location", m_currentAdRewardLocation),
				new Dispatcher.Param("message", errorCode + error));


			if (m_userRequestedVideoCallback != null)
			{
				// Code 520 is reported to the caller as FailedNoInternet; any other code becomes
				// Failed.
				if (errorCode == ERROR_CODE_NO_INTERNET)
				{
					m_userRequestedVideoCallback(VideoResult.FailedNoInternet);
				}
				else
				{
					m_userRequestedVideoCallback(VideoResult.Failed);
				}

				m_userRequestedVideoCallback = null;
			}

			OnAdFinished();
		}

		private void RewardedVideoAvailabilityChangedEvent(bool available)
		{
			AdEvents.SendRewardAdAvailabilityEvent(available);
		}

		private void RewardedVideoClickedEvent(AdPlacement adPlacement)
		{
			AnalyticUAEvents.TryToSendEventYAdsClickedInXHours();
		}
	}
}
