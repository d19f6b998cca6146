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

        [Fact]
        public void ASavedFacebookTokenLogsInAgainAtLaunchAndNoTokenAsksNothing()
        {
            Facebook.Unity.FB.TestUser = "alice";
            try
            {
                PlayerSession session = new PlayerSession(tutorialDone: true);
                System.IO.File.WriteAllText(System.IO.Path.Combine(session.SaveFolder, "PlayerPrefs.json"),
                    "{\"auth_details\":\"{\\\"authPlayerId\\\":\\\"p-1\\\",\\\"facebookAccessToken\\\":\\\"token_alice\\\"}\"}");
                Assert.Contains("[Facebook] login as alice", session.Run("frames 5"));
                Assert.DoesNotContain("[Facebook] login", new PlayerSession(tutorialDone: true).Run("frames 5"));
            }
            finally
            {
                Facebook.Unity.FB.TestUser = null;
            }
        }
    }
}
