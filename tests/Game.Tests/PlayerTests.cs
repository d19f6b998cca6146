/*
 * Launch-flow tests that drive the start program through PlayerSession and check its printed
 * output. A tap leads to the tutorial's gameplay until first play is marked complete, and to the
 * start screen after that. A Facebook token saved in PlayerPrefs.json logs in again at launch.
 * Connecting in settings saves a token only when the account ends up linked. Several sessions
 * share one save folder to act as restarts, and each static FB setting is cleared in a finally
 * block so it cannot leak into other tests.
 */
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
            // A second launch on the same folder still shows the tap-to-play prompt, because the
            // tutorial is not complete yet.
            Assert.Contains("Tap to play", new PlayerSession(session.SaveFolder).Run("frames 5", "show"));
            Assert.Contains("push GameplayScreen", first);

            // Marks the tutorial complete on the program booted most recently for this folder.
            FtueSystem.Instance.SetFtueFirstPlayComplete();
            string second = new PlayerSession(session.SaveFolder).Run("frames 5", "tap", "frames 5", "show", "prefs");
            Assert.Contains("StartScreen", second);
            // Three sessions have booted on this folder (the first, the check after it, and this
            // one), so the count of sessions played is 3.
            Assert.Contains("\"sessions_played\":3", second);
        }

        [Fact]
        public void ASavedFacebookTokenLogsInAgainAtLaunchAndNoTokenAsksNothing()
        {
            // The name the FB login reports in its log line.
            Facebook.Unity.FB.TestUser = "alice";
            try
            {
                PlayerSession session = new PlayerSession(tutorialDone: true);
                // The prefs are written before the first Run, which boots the program, so the
                // saved token is read at launch.
                System.IO.File.WriteAllText(System.IO.Path.Combine(session.SaveFolder, "PlayerPrefs.json"),
                    "{\"auth_details\":\"{\\\"authPlayerId\\\":\\\"p-1\\\",\\\"facebookAccessToken\\\":\\\"token_alice\\\"}\"}");
                Assert.Contains("[Facebook] login as alice", session.Run("frames 5"));
                // A fresh folder with no saved token prints no login line at all.
                Assert.DoesNotContain("[Facebook] login", new PlayerSession(tutorialDone: true).Run("frames 5"));
            }
            finally
            {
                Facebook.Unity.FB.TestUser = null;
            }
        }

        [Fact]
        public void ConnectingInSettingsSavesTheTokenOnceTheAccountIsLinkedAndNotWhenASwapIsDeclined()
        {
            // Launch, answer yes to the popup, tap, and open settings.
            string[] toSettings = { "frames 5", "send PopupYesNo OnYesPressed", "tap", "frames 5", "send StartScreen OnSettingsPressed" };
            const string connect = "send m_settingsObject OnConnectToFacebook";
            // Server state is reset so that accounts linked by an earlier test do not affect these
            // steps.
            GameServer.Reset();
            Facebook.Unity.FB.TestUser = "bob";
            try
            {
                // A failed business-token request fails the connect: logged out, and the button takes a retry.
                PlayerSession first = new PlayerSession(tutorialDone: true);
                first.Run(toSettings);
                // The business-token query is made to fail only around this one connect, and is
                // then set back to working.
                first.Run("facebook fail /me?fields=token_for_business", connect, "facebook ok");
                Assert.False(Facebook.Unity.FB.IsLoggedIn);
                // The connect button is interactable again, so the player can retry.
                Assert.True(UnityEngine.GameObject.Find("m_settingsButtonConnectFb").GetComponentInChildren<UnityEngine.UI.Button>().interactable);

                // The retry links the account to this player (a merge), and the next launch logs in again.
                first.Run(connect, "frames 5");
                // Keeps the player ID that the account is now linked to, for the next case.
                string linked = PlayerHandler.Instance.GetPlayerID();
                Assert.Contains("[Facebook] login as bob", new PlayerSession(first.SaveFolder).Run("frames 5"));

                // A player linked already but without a saved token: connecting (the same account) saves it.
                PlayerSession same = new PlayerSession(tutorialDone: true);
                // The auth details hold the linked player ID but no access token.
                System.IO.File.WriteAllText(System.IO.Path.Combine(same.SaveFolder, "PlayerPrefs.json"),
                    "{\"auth_details\":\"{\\\"authPlayerId\\\":\\\"" + linked + "\\\"}\"}");
                same.Run(toSettings);
                same.Run(connect, "frames 5");
                Assert.Contains("[Facebook] login as bob", new PlayerSession(same.SaveFolder).Run("frames 5"));

                // Another device: a declined swap saves nothing, so the next launch asks nothing; an accepted one saves.
                PlayerSession other = new PlayerSession(tutorialDone: true);
                other.Run(toSettings);
                // On a fresh player the connect asks a yes/no question; answering no saves
                // nothing.
                other.Run(connect, "send PopupYesNo OnNoPressed");
                PlayerSession again = new PlayerSession(other.SaveFolder);
                Assert.DoesNotContain("[Facebook] login", again.Run("frames 5"));
                // This time the same question is answered yes, and the next launch logs in.
                again.Run("tap", "frames 5", "send StartScreen OnSettingsPressed", connect, "send PopupYesNo OnYesPressed", "frames 5");
                Assert.Contains("[Facebook] login as bob", new PlayerSession(other.SaveFolder).Run("frames 5"));
            }
            finally
            {
                Facebook.Unity.FB.TestUser = null;
                // Cleared here as well, in case the test stops before the command that makes the
                // query work again.
                Facebook.Unity.FB.FailingQuery = null;
            }
        }
    }
}
