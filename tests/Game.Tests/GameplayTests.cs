using System;
using System.IO;
using Core.Utils;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    [Collection("Engine")]
    public class GameplayTests
    {
        public GameplayTests()
        {
            GameServer.Reset();
            new Player.Runner(TextWriter.Null).Boot(Path.Combine(Path.GetTempPath(), "gameplay-tests-" + Guid.NewGuid().ToString("N")));
            FtueSystem.Instance.SetFtueFirstPlayComplete();
            EngineHost.RunFrames(2);
        }

        // As ChallengeMapScreen.OnLevelClicked does, then the tap that skips the camera pan.
        private static GameplayScreen PlayChallengeLevel(int level)
        {
            GameplayScreen screen = (GameplayScreen)SpillzScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN, false);
            LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            screen.Configure(LevelManager.Instance.LoadChallengeLevel(level, -1, false), false, false, false, false);
            EngineHost.PressMouse();
            EngineHost.RunSeconds(1f);
            return screen;
        }

        // Every spawned ball enters the cup; then `lost` of them leave it and the cup reaches Finish.
        private static Cup FinishWithBallsLeft(int lost)
        {
            Cup cup = Object.FindObjectOfType<Cup>();
            Ball[] balls = Object.FindObjectsOfType<Ball>();
            foreach (Ball ball in balls)
            {
                EngineHost.TriggerEnter2D(cup.gameObject, ball.gameObject);
            }
            for (int i = 0; i < lost; ++i)
            {
                EngineHost.TriggerExit2D(cup.gameObject, balls[i].gameObject);
            }
            EngineHost.TriggerEnter2D(EngineHost.Find("Finish"), cup.gameObject);
            EngineHost.RunSeconds(3.5f);
            return cup;
        }

        [Fact]
        public void ChallengeLevelGivesTheStarsOfTheBallsLeftAndKeepsTheBest()
        {
            GameplayScreen screen = PlayChallengeLevel(1);
            Level level = Object.FindObjectOfType<Level>();
            Assert.Equal(30, Object.FindObjectsOfType<Ball>().Length);

            EngineHost.Find("ShapeA").SendMessage("OnMouseDown");
            EngineHost.RunFrames(1);
            Assert.Null(EngineHost.Find("ShapeA"));
            Assert.Equal(3, level.GetShapes().Length);

            // level_02 asks 6, 12 and 16 balls: 13 left give two stars.
            Cup cup = FinishWithBallsLeft(17);
            Assert.Equal(13, cup.GetNumBallsInCup());
            Assert.Equal(2, level.GetStarReward(13));
            StarsWidget stars = screen.transform.Find("m_starsWidget").GetComponent<StarsWidget>();
            Assert.Equal(2, stars.GetStarsAwarded());
            stars.OnStarFinished(1);
            EngineHost.RunSeconds(1f);
            Assert.Equal(2, ChallengesDataManager.Instance.GetLevelStars("cup_regular", 1));
            Assert.Equal(1, ChallengesDataManager.Instance.GetCompletedLevelCount("cup_regular"));

            // A worse replay keeps the best; a skip of level 0 completes it with no stars.
            ChallengesDataManager.Instance.SetLevelStars("cup_regular", 1, 0, 1);
            ChallengesDataManager.Instance.SetLevelStars("cup_regular", 0, 0, 0, true);
            Assert.Equal(2, ChallengesDataManager.Instance.GetTotalStarsInRange("cup_regular", 0, 19));
            Assert.Equal(2, ChallengesDataManager.Instance.GetCompletedLevelCount("cup_regular"));
            Assert.Equal("0,2", PlayerPrefs.GetString("challenge_stars_cup_regular"));
        }

        [Fact]
        public void GameOverRetriesEaseTheDifficultyAndCountTheFailsThatOfferTheSkip()
        {
            LevelManager.Instance.RecordWonLevel();
            LevelManager.Instance.RecordWonLevel();
            Assert.Equal(2, LevelManager.Instance.CurrentDifficultyLevel());
            GameplayScreen screen = PlayChallengeLevel(2);
            for (int i = 0; i < 3; ++i)
            {
                FinishWithBallsLeft(30);
                EngineHost.RunSeconds(1f);
                screen.OnGameOverRetryPressed();
                EngineHost.RunSeconds(1f);
            }
            Assert.Equal(0, LevelManager.Instance.CurrentDifficultyLevel());
            Assert.Equal(3, SaveDataManager.GetInt(BucketGameplay.LEVEL_FAILS, "2"));
            Assert.Equal(0, SaveDataManager.GetInt(BucketGameplay.LEVEL_FAILS, "1"));

            SkipLevel skip = Object.Instantiate(Resources.Load<SkipLevel>("SkipLevel"));
            EngineHost.RunFrames(1);
            Assert.True(skip.transform.Find("m_button").gameObject.activeSelf);
        }

        [Fact]
        public void LevelsPastTheDesignedOnesAreGeneratedAndTimedLevelsAreTimed()
        {
            Arena timed = LevelManager.Instance.LoadChallengeLevel(3, -1, false);
            Assert.Equal(LevelManager.ChallengeLevelGameType.TIMED, LevelManager.Instance.GetChallengeLevelGameType());
            Assert.Equal(30f, LevelManager.Instance.GetLevelRequiredTimeInSeconds(false, 3));
            Assert.Equal(LevelManager.BallType.TRIANGLE, LevelManager.Instance.GetBallType(false, 2));
            Object.Destroy(timed.gameObject);

            Arena generated = LevelManager.Instance.LoadChallengeLevel(10, -1, false);
            Assert.IsType<AutoGeneratedArena>(generated);
            Assert.Equal(LevelManager.ChallengeLevelGameType.NORMAL, LevelManager.Instance.GetChallengeLevelGameType());
            Assert.Equal(30, generated.level.GetStarRequirement(2));
            Assert.Equal(5, generated.GetComponentsInChildren<EndlessBlock>().Length);
        }
    }
}
