using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        [Fact]
        public void TapGoesToTheTutorialFirstThenToTheStartScreenOnceItIsComplete()
        {
            PlayerSession session = new PlayerSession();

            string first = session.Run("frames 5", "tap", "frames 5");
            Assert.Contains("Tap to play", new PlayerSession(session.SaveFolder).Run("frames 5", "show"));
            Assert.Contains("push GameplayScreen", first);

            FtueSystem.Instance.SetFtueFirstPlayComplete();
            string second = new PlayerSession(session.SaveFolder).Run("frames 5", "tap", "frames 5", "show", "prefs");
            Assert.Contains("StartScreen", second);
            Assert.Contains("\"sessions_played\":3", second);
        }
    }
}
