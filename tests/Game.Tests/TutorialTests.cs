/*
 * Tests that drive the first-play tutorial through PlayerSession commands and check the output,
 * the pointing hand and the shapes. They cover the guided first smash, the reminder when idle, the
 * one-star threshold, and a failed attempt that reloads the tutorial for a guided retry. xUnit
 * builds a new instance for each test, so every test gets a new session with its own save folder
 * and starts from a reset server. Dispose clears the static failed-first-attempt flag, so a
 * failure in one test does not carry into the next. Helpers read the hand's and a shape's
 * positions to show which shape is being pointed at.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    [Collection("Engine")]
    public class TutorialTests : IDisposable
    {
        /// <summary>
        /// Replaced mid-test when a new launch on the same folder is needed.
        /// </summary>
        private PlayerSession m_session = new PlayerSession();

        public TutorialTests()
        {
            GameServer.Reset();
        }

        public void Dispose()
        {
            FtueLevel.SetFailedFirstAttempt(false);
        }

        private static Vector3 HandPosition()
        {
            return Object.FindObjectOfType<FtueHand>().transform.position;
        }

        private static Vector3 ShapePosition(string name)
        {
            return EngineHost.Find(name).transform.position;
        }

        // The cup fills with its 30 balls, `lost` leave it, and it reaches the bottom.
        private string FinishWithBallsLeft(int lost)
        {
            // Worked: 30 balls enter and `lost` leave, so 30 − lost remain. Losing 20 leaves 10,
            // which passes; losing 21 leaves 9, which fails. The four seconds let the end of the
            // level play out.
            return m_session.Run("enter cup_regular(Clone) Ball(Clone) 30", "exit cup_regular(Clone) Ball(Clone) " + lost,
                "enter Finish cup_regular(Clone)", "seconds 4");
        }

        [Fact]
        public void FirstPlayGuidesTheSmashesAndTheOneStarBallsCompleteIt()
        {
            // Thirty frames, a tap and a second take the launch into the tutorial's gameplay.
            Assert.Contains("push GameplayScreen", m_session.Run("frames 30", "tap", "seconds 1"));
            // The intro animation event shows the first message box.
            Assert.Contains("Tap the blocks to smash them", m_session.Run("send FtueLevel(Clone) AnimEventStartIntro", "show"));
            Assert.Equal(ShapePosition("Shape1"), HandPosition());

            // Only the shape the hand points at can be smashed; the smash takes the box and hand away.
            m_session.Run("send Shape2 OnMouseDown", "send Shape1 OnMouseDown");
            // Shape2 was tapped first but survives, because only Shape1 was being pointed at.
            Assert.NotNull(EngineHost.Find("Shape2"));
            Assert.Null(EngineHost.Find("Shape1"));
            Assert.Null(Object.FindObjectOfType<FtueMessageBox>());
            Assert.Null(Object.FindObjectOfType<FtueHand>());

            // Idle after the first smash: the reminder hand points at the highest shape left.
            m_session.Run("seconds 6");
            Assert.Equal(ShapePosition("Shape2"), HandPosition());

            // The next stage's event shows a new box; then every shape is smashed in turn and the
            // box is removed.
            Assert.Contains("Smash the rest!", m_session.Run("send FtueLevel(Clone) AnimEventStartSmashRestFreeForAll", "show"));
            m_session.Run("send Shape2 OnMouseDown", "send Shape3 OnMouseDown", "send Shape4 OnMouseDown", "send FtueLevel(Clone) RemoveFTUEBox");
            Assert.Null(EngineHost.Find("Shape4"));
            Assert.Null(Object.FindObjectOfType<FtueMessageBox>());

            // Exactly the one-star requirement (10 of 30) is enough.
            string end = FinishWithBallsLeft(20);
            Assert.Contains("tutorial_played", end);
            Assert.DoesNotContain("tutorial_failed", end);
            // Ten balls left earn exactly one star.
            Assert.Equal(1, Object.FindObjectOfType<GameplayScreen>().transform.Find("m_starsWidget").GetComponent<StarsWidget>().GetStarsAwarded());
            // When the star animation finishes, XP is awarded a second later.
            Assert.Contains("XP +", m_session.Run("send Star0 AnimEventOnFinish", "seconds 1"));
            Assert.Contains("\"ftue_first_play_complete\":true", m_session.Run("prefs"));
            // Quitting from game over replaces the whole stack with the start screen.
            Assert.Contains("replace all StartScreen", m_session.Run("send GameplayScreen OnGameOverQuitPressed"));
            Assert.DoesNotContain("Exception", m_session.Log);

            // The next launch goes to the start screen.
            m_session = new PlayerSession(m_session.SaveFolder);
            string next = m_session.Run("frames 5", "tap", "frames 5");
            Assert.Contains("replace StartScreen", next);
            Assert.DoesNotContain("GameplayScreen", next);
        }

        // The first attempt from the launch to the last shape smashed.
        private void PlayFirstAttempt()
        {
            // Launches, starts the intro, smashes Shape1, starts the free-for-all stage and
            // smashes the other three shapes.
            m_session.Run("frames 30", "tap", "seconds 1", "send FtueLevel(Clone) AnimEventStartIntro", "send Shape1 OnMouseDown",
                "send FtueLevel(Clone) AnimEventStartSmashRestFreeForAll", "send Shape2 OnMouseDown", "send Shape3 OnMouseDown",
                "send Shape4 OnMouseDown");
        }

        [Fact]
        public void TooFewBallsReloadTheTutorialForAGuidedSecondAttempt()
        {
            PlayFirstAttempt();
            // Kept so the tutorial level after the reload can be told apart from this one.
            FtueLevel first = Object.FindObjectOfType<FtueLevel>();

            // 21 balls lost leaves 9, one below the ten needed.
            string failed = FinishWithBallsLeft(21);
            Assert.Contains("tutorial_failed", failed);
            Assert.DoesNotContain("tutorial_played", failed);
            Assert.False(FtueSystem.Instance.GetFtueFirstPlayComplete());
            // The failure writes no completion key to the prefs.
            Assert.DoesNotContain("ftue_first_play_complete", m_session.Run("prefs"));

            // A fresh tutorial level: the old "smash the rest" box is gone and the retry message shows.
            Assert.NotSame(first, Object.FindObjectOfType<FtueLevel>());
            // No message box from the first attempt is left in the container.
            Assert.Equal(0, Object.FindObjectOfType<GameplayScreen>().transform.Find("m_messageBoxContainer").childCount);
            Assert.Contains("Try again!", m_session.Run("send FtueLevel(Clone) AnimEventStartRetrySecondAttempt", "show"));

            // The box closes by itself after 3 s; then the hand leads shape by shape.
            m_session.Run("seconds 3.5");
            Assert.Null(Object.FindObjectOfType<FtueMessageBox>());
            Assert.Equal(ShapePosition("Shape1"), HandPosition());
            // Shape2 is tapped out of turn and survives; from then on the hand moves on to each
            // next shape as the previous one is smashed.
            m_session.Run("send Shape2 OnMouseDown", "send Shape1 OnMouseDown");
            Assert.NotNull(EngineHost.Find("Shape2"));
            Assert.Equal(ShapePosition("Shape2"), HandPosition());
            m_session.Run("send Shape2 OnMouseDown");
            Assert.Equal(ShapePosition("Shape3"), HandPosition());
            m_session.Run("send Shape3 OnMouseDown");
            Assert.Equal(ShapePosition("Shape4"), HandPosition());
            m_session.Run("send Shape4 OnMouseDown");
            Assert.Null(EngineHost.Find("Shape4"));

            // Losing 5 leaves 25 balls, well above ten, so the retry completes the tutorial.
            Assert.Contains("tutorial_played", FinishWithBallsLeft(5));
            Assert.True(FtueSystem.Instance.GetFtueFirstPlayComplete());
            Assert.DoesNotContain("Exception", m_session.Log);
        }

        [Fact]
        public void ARetryBoxClosedByHandDoesNotTakeTheGuideBackAfterTheFirstSmash()
        {
            PlayFirstAttempt();
            FinishWithBallsLeft(21);
            // The retry box is closed by hand and Shape1 is smashed before the box's 3-second
            // timer would have run out.
            m_session.Run("send FtueLevel(Clone) AnimEventStartRetrySecondAttempt", "send FtueMessageBox(Clone) OnClosePressed",
                "send Shape1 OnMouseDown", "seconds 3.5");
            // The hand points at Shape2, the next shape, and not back at the Shape1 that was
            // already smashed.
            Assert.Equal(ShapePosition("Shape2"), HandPosition());
            m_session.Run("send Shape2 OnMouseDown", "send Shape3 OnMouseDown");
            // The remaining shapes can then be smashed in turn.
            Assert.Null(EngineHost.Find("Shape3"));
        }
    }
}
