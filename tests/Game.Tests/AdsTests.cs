using System;
using System.Collections.Generic;
using System.IO;
using Core.Ads;
using Core.Utils;
using UnityEngine;
using Xunit;
using Application = UnityEngine.Application;

namespace Game.Tests
{
    [Collection("Engine")]
    public class AdsTests : IDisposable
    {
        private readonly List<string> m_log = new List<string>();
        private readonly Application.LogCallback m_capture;

        public AdsTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ads-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            EngineHost.Reset(folder);
            m_capture = (message, stack, type) => m_log.Add(message);
            Application.logMessageReceived += m_capture;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= m_capture;
        }

        private SkipLevel PressSkip()
        {
            LevelManager.Instance.SetCurrentCup(Resources.Load<Cup>("Prefabs/Cups/cup_beginner"));
            SkipLevel skip = UnityEngine.Object.Instantiate(Resources.Load<SkipLevel>("SkipLevel"));
            EngineHost.RunFrames(1);
            skip.OnSkipLevelPressed();
            return skip;
        }

        [Fact]
        public void RewardedAdWatchedToTheEndSkipsTheLevel()
        {
            PressSkip();
            AdsProviderBase network = AdsManager.Instance.GetAdProvider();
            network.onRewardedVideoAdOpened();
            network.onRewardedVideoAdRewarded(new AdPlacement());
            Assert.DoesNotContain(m_log, l => l.StartsWith("[Analytics] level_skipped"));

            network.onRewardedVideoAdClosed();

            Assert.Contains(m_log, l => l.StartsWith("[Analytics] level_skipped"));
        }

        [Fact]
        public void RewardedAdClosedWithoutRewardDoesNotSkip()
        {
            PressSkip();
            AdsProviderBase network = AdsManager.Instance.GetAdProvider();
            network.onRewardedVideoAdOpened();
            network.onRewardedVideoAdClosed();
            EngineHost.RunSeconds(3f);

            Assert.Contains(m_log, l => l.StartsWith("[Analytics] ad_reward_skipped"));
            Assert.DoesNotContain(m_log, l => l.StartsWith("[Analytics] level_skipped"));
        }

        [Fact]
        public void MenuObserverHandsDailyChallengesOnlyItsTrigger()
        {
            SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
            settings.dailyChallengeSettings.active = true;
            DailyChallenges.Instance.Touch();
            int threshold = settings.dailyChallengeSettings.challengesBeforePopup;
            string today = DateTime.Now.ToLongDateString();
            SpillzScreenManager.PushScreen(ScreenID.CHALLENGES_MAP_SCREEN);

            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, threshold + 5);
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, threshold);
            Assert.False(SaveDataManager.GetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, today, false));

            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, threshold + 1);
            Assert.True(SaveDataManager.GetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, today, false));
        }
    }
}
