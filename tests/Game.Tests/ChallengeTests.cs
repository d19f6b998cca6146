using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The challenge loop through the start program: map, level, stars, map again.
    [Collection("Engine")]
    public class ChallengeTests
    {
        private readonly PlayerSession m_session;

        // A save with the tutorial done and the given stars per level (cup_regular).
        public ChallengeTests()
        {
            GameServer.Reset();
            m_session = new PlayerSession(tutorialDone: true);
        }

        private void SetStars(string stars)
        {
            File.WriteAllText(Path.Combine(m_session.SaveFolder, "PlayerPrefs.json"), "{\"challenge_stars_cup_regular\":\"" + stars + "\"}");
        }

        // Commands through the start program; the first call boots and taps to the start screen.
        private string Run(params string[] commands)
        {
            string booted = m_session.Runner == null ? m_session.Run("frames 30", "tap", "frames 30") : string.Empty;
            return booted + m_session.Run(commands);
        }

        // From the start screen to the level's start, past the star popup and the camera pan.
        private string StartLevel(int level)
        {
            return Run("send StartScreen OnChallengesPressed", "frames 10", "send Level" + level + " Press", "frames 5",
                "show", "send m_starRequirement OnStartPressed", "tap", "seconds 1");
        }

        // balls enter the cup, `lost` leave it through the kill zone, the cup reaches Finish.
        private string Finish(int balls, int lost)
        {
            return Run("enter cup_regular(Clone) Ball(Clone) " + balls, "exit KillZone Ball(Clone) " + lost,
                "enter Finish cup_regular(Clone)", "seconds 3.5", "show");
        }

        [Fact]
        public void ALevelPlayedToThreeStarsKeepsThemAndTheMapShowsThem()
        {
            string start = StartLevel(1);
            Assert.Contains("m_text3StarRequirement: 15", start);
            Assert.Contains("spillz_challenge_started level_number=0", start);

            string end = Finish(30, 10);
            Assert.Contains("m_numBallsInCup: 20", end);
            Assert.Contains("m_completedText: Level complete!", end);
            Assert.Contains("status=completed", end);
            Assert.Contains("stars=3", end);

            Assert.Contains("XP +30", Run("send Star2 AnimEventOnFinish", "seconds 1"));
            Assert.Equal("3", PlayerPrefs.GetString("challenge_stars_cup_regular"));

            string map = Run("send GameplayScreen OnGameOverQuitPressed", "frames 5", "show");
            Assert.Contains("Level1: 1 ***", map);
            Assert.Contains("m_uiStarsOwned: 3", map);
            Assert.Equal(1, LevelManager.Instance.CurrentDifficultyLevel());
        }

        [Fact]
        public void ALevelPlayedToZeroStarsFailsCountsTheFailAndKeepsNoStars()
        {
            // Level 5 is a boss level: its hand smashes shapes (a haptic each) only between Start and Finish.
            SetStars("3,3,3,3");
            Assert.DoesNotContain("LIGHT_IMPACT", Run("send StartScreen OnChallengesPressed", "frames 10", "send Level5 Press", "seconds 4"));
            Assert.Contains("LIGHT_IMPACT", Run("send m_starRequirement OnStartPressed", "tap", "seconds 4"));
            string end = Finish(30, 27);
            Assert.DoesNotContain("LIGHT_IMPACT", end);
            Assert.Contains("m_completedText: Level failed", end);
            Assert.Contains("status=failed", end);
            Assert.Contains("stars=0", end);

            string map = Run("seconds 2", "send GameplayScreen OnGameOverQuitPressed", "frames 5", "show");
            Assert.Contains("Level5: 5 \n", map.Replace("\r", ""));
            Assert.Equal("3,3,3,3", PlayerPrefs.GetString("challenge_stars_cup_regular"));
            Assert.Equal(1, Core.Utils.SaveDataManager.GetInt(BucketGameplay.LEVEL_FAILS, "4"));
        }

        [Fact]
        public void ATimedLevelRunsOutOfTimeAndShowsTheTimeLostPanel()
        {
            SetStars("3,3,3");
            Assert.Contains("m_timerText: 30", StartLevel(4));

            string counting = Run("send m_timerGameObject StartTimer", "seconds 15", "show");
            Assert.Contains("m_timerDisplayText: 15", counting);
            Assert.DoesNotContain("play countDown", counting);

            string over = Run("seconds 16", "show");
            Assert.Equal(11, over.Split("play countDown").Length - 1);
            Assert.Contains("play timesUp", over);
            Assert.Contains("m_timerDisplayText: 0", over);
            // The finish line reached after the time ran out does not complete the level.
            string lost = Run("enter Finish cup_regular(Clone)", "seconds 3.5", "send m_timerGameObject ShowGameOver", "show");
            Assert.DoesNotContain("spillz_challenge_stats", lost);
            Assert.Contains("m_completedText: Level failed", lost);
        }

        [Fact]
        public void SkipLevelAfterTheFailsNeedsTheConnectionAndAWatchedAd()
        {
            SetStars("2");
            StartLevel(2);
            for (int i = 0; i < 3; ++i)
            {
                Run("enter Finish cup_regular(Clone)", "seconds 5.5", "send GameplayScreen OnGameOverRetryPressed", "seconds 1");
            }
            Assert.True(GameObject.Find("SkipLevel").transform.Find("m_button").gameObject.activeSelf);

            string offline = Run("offline", "send SkipLevel OnSkipLevelPressed", "show");
            Assert.Contains("[Show] PopupNoConnection", offline);
            Assert.DoesNotContain("ad_reward_displayed", offline);

            string skipped = Run("online", "send SkipLevel OnSkipLevelPressed", "ad skipped", "frames 5");
            Assert.DoesNotContain("level_skipped", skipped);

            string watched = Run("send SkipLevel OnSkipLevelPressed", "ad watched", "frames 5", "show");
            Assert.Contains("level_skipped level_id=level_02 level_number=1", watched);
            Assert.Contains("[Show] ChallengeMapScreen", watched);
            Assert.Equal("2,0", PlayerPrefs.GetString("challenge_stars_cup_regular"));
        }

        [Fact]
        public void APauseOnATimedLevelResumesTheCountdownOnlyIfItWasRunning()
        {
            SetStars("3,3,3");
            StartLevel(4);
            string resumed = Run("send m_timerGameObject StartTimer", "seconds 5", "send GameplayScreen OnPausePressed", "seconds 5",
                "send GameplayScreen OnPauseClose", "seconds 5", "show");
            Assert.Contains("m_timerDisplayText: 20", resumed);

            // A level finished in time stays finished through a pause: the countdown does not restart.
            Assert.Contains("status=completed", Finish(30, 10));
            Assert.DoesNotContain("play timesUp", Run("send GameplayScreen OnPausePressed", "send GameplayScreen OnPauseClose", "seconds 31"));
        }
    }
}
