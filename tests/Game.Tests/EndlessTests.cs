/*
 * Plays endless mode through PlayerSession command strings, from the start screen through the cup
 * selection and on to game over or a continue. StartEndless resets the game server and stores a
 * new session in m_session, which LoseBalls uses, so each test must call it first. Fall moves the
 * cup down to stand for what physics would do, and Text reads a UI text under the gameplay screen.
 * The tests check the saved best score, continues paid for with a video or free after a no-ads
 * purchase, and each power-up. The class shares the "Engine" collection with the other classes
 * that name it.
 */
using System.Linq;
using AppStore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    [Collection("Engine")]
    public class EndlessTests
    {
        /// <summary>
        /// The cup's name as a clone in the scene, used both in enter and exit commands and in
        /// EngineHost.Find.
        /// </summary>
        private const string CUP = "cup_regular(Clone)";
        private PlayerSession m_session;

        // From the start screen (tutorial done) into endless with the 30 spawned balls in the cup;
        // cup_star, a store cup not owned, is refused on the way, so the owned cup_regular plays.
        private GameplayScreen StartEndless()
        {
            GameServer.Reset();
            m_session = new PlayerSession(tutorialDone: true);
            m_session.Run("frames 30", "tap", "frames 30", "send StartScreen OnEndlessModePressed", "frames 10",
                "send EndlessCupSelectionScreen OnCupSelected cup_star", "send EndlessCupSelectionScreen OnPlayPressed", "frames 40", "enter " + CUP + " Ball(Clone) 30");
            return Object.FindObjectOfType<GameplayScreen>();
        }

        // What physics does when the popped blocks let the cup fall.
        private static void Fall(float metres)
        {
            // After moving the cup, two frames run so that the game reads the new position.
            EngineHost.Find(CUP).transform.position += Vector3.down * metres;
            EngineHost.RunFrames(2);
        }

        private static string Text(string path)
        {
            // The path is relative to the gameplay screen's transform.
            return Object.FindObjectOfType<GameplayScreen>().transform.Find(path).GetComponent<Text>().text;
        }

        private void LoseBalls(int count)
        {
            // Moves count balls out of the cup, then lets 3.2 seconds pass before the caller
            // asserts.
            m_session.Run("exit " + CUP + " Ball(Clone) " + count, "seconds 3.2");
        }

        [Fact]
        public void ARunToGameOverSavesTheNewBestAndTheStartScreenShowsIt()
        {
            StartEndless();
            Assert.Equal("cup_regular", SpillzSaveManager.Instance.GetActiveCup());
            EndlessArena arena = Object.FindObjectOfType<EndlessArena>();
            int blocks = arena.GetComponentsInChildren<EndlessBlock>().Length;
            m_session.Run("tilt 0.5", "frames 2");
            // A tilt of 0.5 is expected to give a sideways gravity of 1.
            Assert.Equal(1f, Physics2D.gravity.x, 3);
            m_session.Run("send ShapeLine6(Clone) OnMouseDown");
            Fall(450f);
            // A fall of 450 metres reads as "449m", and later the same 449 becomes the score.
            Assert.Equal("449m", Text("m_distanceTravelled"));
            Assert.True(arena.GetComponentsInChildren<EndlessBlock>().Length > blocks);
            Assert.True(EngineHost.Find("LeftSpout").activeSelf);

            // Spouting for 3 seconds takes the ball count from 30 to 40.
            m_session.Run("send EndlessArena(Clone) SpoutBalls LeftSpout", "seconds 3");
            Assert.Equal(40, Object.FindObjectsOfType<Ball>().Length);

            LoseBalls(27);
            Assert.Equal("449", Text("m_endlessOverUI/m_score"));
            // The game over screen and the saved best for cup_regular both hold the distance 449.
            Assert.Equal(449, SpillzSaveManager.Instance.GetEndlessScore("cup_regular"));
            string output = m_session.Run("send GameplayScreen OnNoThanksPressed", "send m_endlessOverUI AnimEventGiveXP",
                "send GameplayScreen OnGameOverQuitPressed", "frames 30");
            Assert.Contains("spillz_endless_stats score=449 cup_type=Inventory.cup_regular balls_claimed=10", output);
            // The start screen shows the new best after quitting.
            Assert.Equal("449", Object.FindObjectOfType<StartScreen>().transform.Find("m_highScore").GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        [Fact]
        public void AContinueClearsTheBlocksAndRefillsTheCupFreeAfterNoAdsElseAfterTheVideo()
        {
            StartEndless();
            Fall(450f);
            Fall(450f);
            LoseBalls(30);
            // With ads on, a continue asks for a video, and the game over overlay stays until the
            // ad is watched.
            Assert.Contains("showVideo(GameplayScreen1)", m_session.Run("send GameplayScreen OnContinuePressed"));
            Assert.True(EngineHost.Find("m_endlessOverUI").activeSelf);
            m_session.Run("ad watched", "frames 60");
            Assert.Null(EngineHost.Find("m_endlessOverUI"));
            // The continue refills the cup with 15 balls.
            Assert.Equal(15, Object.FindObjectsOfType<Ball>().Length);
            // The new stack is built from the fallen bottom block up to the old cup (4 blocks) and
            // grows no further while the new cup rests above it.
            Assert.Equal(4, Object.FindObjectOfType<EndlessArena>().GetComponentsInChildren<EndlessBlock>().Length);

            // The first ball into the cup takes the in-cup bounce alone; the balls outside keep theirs.
            m_session.Run("enter " + CUP + " Ball(Clone) 1");
            Assert.Single(Object.FindObjectsOfType<Ball>(), ball => ball.GetComponent<Rigidbody2D>().sharedMaterial.bounciness == 0.3f);
            m_session.Run("enter " + CUP + " Ball(Clone) 15");
            LoseBalls(15);
            // The second game over reports that the continue was used.
            Assert.Contains("continue_used=True", m_session.Log);

            // The purchase flag outlives the test, so the finally block clears it again.
            Store.SetPurchasedForTest(SpillzProducts.NO_ADS_CLIENT_ID);
            try
            {
                StartEndless();
                LoseBalls(30);
                // After the no-ads purchase, the continue shows no video and refills the cup
                // straight away.
                Assert.DoesNotContain("showVideo(GameplayScreen1)", m_session.Run("send GameplayScreen OnContinuePressed", "frames 60"));
                Assert.Null(EngineHost.Find("m_endlessOverUI"));
                Assert.Equal(15, Object.FindObjectsOfType<Ball>().Length);
            }
            finally
            {
                Store.SetPurchasedForTest(SpillzProducts.NO_ADS_CLIENT_ID, false);
            }
        }

        [Fact]
        public void EachPowerUpDoesWhatItSays()
        {
            StartEndless();
            PowerUps powerUps = PowerUps.Instance;
            Cup cup = Object.FindObjectOfType<Cup>();

            // The lid and low gravity start with the first block press and end with their timer.
            powerUps.PowerupLid(3);
            // The lid is on at once and stays on after 4 seconds with no block pressed. After a
            // block press, 4 more seconds outlast the 3-second timer and remove it.
            Assert.True(cup.transform.Find("m_lid").gameObject.activeSelf);
            m_session.Run("seconds 4");
            Assert.True(cup.transform.Find("m_lid").gameObject.activeSelf);
            m_session.Run("send ShapeLine6(Clone) OnMouseDown", "seconds 4");
            Assert.False(cup.transform.Find("m_lid").gameObject.activeSelf);

            Rigidbody2D ball = Object.FindObjectOfType<Ball>().GetComponent<Rigidbody2D>();
            powerUps.PowerupLowGravity(3);
            // Low gravity follows the same pattern: lowered at once, still lowered without a
            // press, and back to 1 four seconds after a press.
            Assert.True(ball.gravityScale < 1f);
            m_session.Run("seconds 4");
            Assert.True(ball.gravityScale < 1f);
            m_session.Run("send ShapeLine6(Clone) OnMouseDown", "seconds 4");
            Assert.Equal(1f, ball.gravityScale);

            powerUps.PowerupStartSomeMetresDown(50);
            m_session.Run("seconds 3");
            // Starting 50 metres down reads "49m", the same one-metre offset as 450 giving "449m".
            Assert.Equal("49m", Text("m_distanceTravelled"));

            powerUps.PowerupAddSomeBalls(5);
            m_session.Run("seconds 2");
            // Adding 5 balls takes the cup from 30 to 35.
            Assert.Equal(35, Object.FindObjectsOfType<Ball>().Length);
        }
    }
}
