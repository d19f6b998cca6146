using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    [Collection("Engine")]
    public class TutorialTests : IDisposable
    {
        private readonly string m_save = Path.Combine(Path.GetTempPath(), "tutorial-tests-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter m_log = new StringWriter();
        private Runner m_runner;

        public TutorialTests()
        {
            GameServer.Reset();
        }

        public void Dispose()
        {
            FtueLevel.SetFailedFirstAttempt(false);
        }

        // Commands through the start program; returns what they printed. The first call boots.
        private string Run(params string[] commands)
        {
            int start = m_log.GetStringBuilder().Length;
            TextWriter console = Console.Out;
            Console.SetOut(m_log);
            try
            {
                if (m_runner == null)
                {
                    m_runner = new Runner(m_log);
                    m_runner.Boot(m_save);
                }
                foreach (string command in commands)
                {
                    m_runner.Execute(command);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            return m_log.ToString().Substring(start);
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
            return Run("enter cup_regular(Clone) Ball(Clone) 30", "exit cup_regular(Clone) Ball(Clone) " + lost,
                "enter Finish cup_regular(Clone)", "seconds 4");
        }

        [Fact]
        public void FirstPlayGuidesTheSmashesAndTheOneStarBallsCompleteIt()
        {
            Assert.Contains("push GameplayScreen", Run("frames 30", "tap", "seconds 1"));
            Assert.Contains("Tap the blocks to smash them", Run("send FtueLevel(Clone) AnimEventStartIntro", "show"));
            Assert.Equal(ShapePosition("Shape1"), HandPosition());

            // Only the shape the hand points at can be smashed; the smash takes the box and hand away.
            Run("send Shape2 OnMouseDown", "send Shape1 OnMouseDown");
            Assert.NotNull(EngineHost.Find("Shape2"));
            Assert.Null(EngineHost.Find("Shape1"));
            Assert.Null(Object.FindObjectOfType<FtueMessageBox>());
            Assert.Null(Object.FindObjectOfType<FtueHand>());

            // Idle after the first smash: the reminder hand points at the highest shape left.
            Run("seconds 6");
            Assert.Equal(ShapePosition("Shape2"), HandPosition());

            Assert.Contains("Smash the rest!", Run("send FtueLevel(Clone) AnimEventStartSmashRestFreeForAll", "show"));
            Run("send Shape2 OnMouseDown", "send Shape3 OnMouseDown", "send Shape4 OnMouseDown", "send FtueLevel(Clone) RemoveFTUEBox");
            Assert.Null(EngineHost.Find("Shape4"));
            Assert.Null(Object.FindObjectOfType<FtueMessageBox>());

            // Exactly the one-star requirement (10 of 30) is enough.
            string end = FinishWithBallsLeft(20);
            Assert.Contains("tutorial_played", end);
            Assert.DoesNotContain("tutorial_failed", end);
            Assert.Equal(1, Object.FindObjectOfType<GameplayScreen>().transform.Find("m_starsWidget").GetComponent<StarsWidget>().GetStarsAwarded());
            Assert.Contains("XP +", Run("send Star0 AnimEventOnFinish", "seconds 1"));
            Assert.Contains("\"ftue_first_play_complete\":true", Run("prefs"));
            Assert.Contains("replace all StartScreen", Run("send GameplayScreen OnGameOverQuitPressed"));
            Assert.DoesNotContain("Exception", m_log.ToString());

            // The next launch goes to the start screen.
            m_runner = null;
            string next = Run("frames 5", "tap", "frames 5");
            Assert.Contains("replace StartScreen", next);
            Assert.DoesNotContain("GameplayScreen", next);
        }

        [Fact]
        public void TooFewBallsReloadTheTutorialForAGuidedSecondAttempt()
        {
            Run("frames 30", "tap", "seconds 1", "send FtueLevel(Clone) AnimEventStartIntro", "send Shape1 OnMouseDown",
                "send FtueLevel(Clone) AnimEventStartSmashRestFreeForAll", "send Shape2 OnMouseDown", "send Shape3 OnMouseDown",
                "send Shape4 OnMouseDown");
            FtueLevel first = Object.FindObjectOfType<FtueLevel>();

            string failed = FinishWithBallsLeft(21);
            Assert.Contains("tutorial_failed", failed);
            Assert.DoesNotContain("tutorial_played", failed);
            Assert.False(FtueSystem.Instance.GetFtueFirstPlayComplete());
            Assert.DoesNotContain("ftue_first_play_complete", Run("prefs"));

            // A fresh tutorial level: the old "smash the rest" box is gone and the retry message shows.
            Assert.NotSame(first, Object.FindObjectOfType<FtueLevel>());
            Assert.Equal(0, Object.FindObjectOfType<GameplayScreen>().transform.Find("m_messageBoxContainer").childCount);
            Assert.Contains("Try again!", Run("send FtueLevel(Clone) AnimEventStartRetrySecondAttempt", "show"));

            // The box closes by itself after 3 s; then the hand leads shape by shape.
            Run("seconds 3.5");
            Assert.Null(Object.FindObjectOfType<FtueMessageBox>());
            Assert.Equal(ShapePosition("Shape1"), HandPosition());
            Run("send Shape2 OnMouseDown", "send Shape1 OnMouseDown");
            Assert.NotNull(EngineHost.Find("Shape2"));
            Assert.Equal(ShapePosition("Shape2"), HandPosition());
            Run("send Shape2 OnMouseDown");
            Assert.Equal(ShapePosition("Shape3"), HandPosition());
            Run("send Shape3 OnMouseDown");
            Assert.Equal(ShapePosition("Shape4"), HandPosition());
            Run("send Shape4 OnMouseDown");
            Assert.Null(EngineHost.Find("Shape4"));

            Assert.Contains("tutorial_played", FinishWithBallsLeft(5));
            Assert.True(FtueSystem.Instance.GetFtueFirstPlayComplete());
            Assert.DoesNotContain("Exception", m_log.ToString());
        }
    }
}
