/*
 * Two xUnit tests that each start from a fresh engine host rooted in a new temporary folder. The
 * first raises MenuObserver triggers while daily challenges are active and the challenges map
 * screen is pushed, then reads the popup flag saved under today's date. It expects only
 * completed-challenge counts above the configured threshold to set that flag. The second swaps the
 * ads manager's private provider, through reflection, for one with no interstitial ready. It then
 * expects TryToShowInterstitial to return false and to run its finish callback once.
 */
using System;
using System.IO;
using Core.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// This class shares the "Engine" collection with the other classes that name it, so xUnit
    /// never runs their tests at the same time as these.
    /// </summary>
    [Collection("Engine")]
    public class AdsTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own empty save folder
        /// passed to EngineHost.Reset.
        /// </summary>
        public AdsTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ads-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            EngineHost.Reset(folder);
        }

        [Fact]
        public void MenuObserverHandsDailyChallengesOnlyItsTrigger()
        {
            SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
            settings.dailyChallengeSettings.active = true;
            DailyChallenges.Instance.Touch();
            int threshold = settings.dailyChallengeSettings.challengesBeforePopup;
            // The popup flag is saved under today's long date string, so it is read back with the
            // same suffix.
            string today = DateTime.Now.ToLongDateString();
            SpillzScreenManager.PushScreen(ScreenID.CHALLENGES_MAP_SCREEN);

            // A highscore trigger well over the threshold must not set the flag. A
            // completed-challenge count equal to the threshold must not set it either, so with a
            // threshold of 3, a count of 3 leaves the flag false and 4 sets it.
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, threshold + 5);
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, threshold);
            Assert.False(SaveDataManager.GetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, today, false));

            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, threshold + 1);
            Assert.True(SaveDataManager.GetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, today, false));
        }

        /// <summary>
        /// This provider always reports that no interstitial is ready.
        /// </summary>
        private class NoInterstitialProvider : Core.Ads.AdsProviderBase
        {
            public override bool isInterstitialReady()
            {
                return false;
            }
        }

        [Fact]
        public void ACoolingDownPromotionWithNoNetworkInterstitialShowsNoAdAndFinishesAtOnce()
        {
            Core.Ads.AdsManager ads = Core.Ads.AdsManager.Instance;
            // m_adsProvider is private, so reflection replaces it with a provider added as a
            // component on the manager's own game object.
            typeof(Core.Ads.AdsManager).GetField("m_adsProvider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(ads, ads.gameObject.AddComponent<NoInterstitialProvider>());
            ads.SetCanShowIntersitialAtLocationDelegate(location => true);
            // The first cross-promotion delegate calls its close callback at once, and the two
            // predicates always answer true.
            ads.SetCrossPromotionInterstialDelegates((close, location) => close(), () => true, null, () => true);
            int finished = 0;

            // No ad is shown, yet the finish callback must still run exactly once before the call
            // returns.
            Assert.False(ads.TryToShowInterstitial("interstitial_pause_quit", () => finished++));
            Assert.Equal(1, finished);
        }
    }
}
