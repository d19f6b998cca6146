/*
 * Menu tests that drive the start program through PlayerSession text commands and check what it
 * printed. They cover the sound setting surviving a restart, where the rating popup sends the
 * player, a no-ads purchase that is not paid, and the AR button with the camera denied and then
 * granted. Each test first makes a save with the tutorial done. A new session on that save then
 * runs the launch sequence to reach the start screen before the test's own commands. Checks are
 * substring matches on the returned output, plus a few reads of singletons and of the engine's
 * objects.
 */
using Device;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Launch commands: wait five frames, answer the launch yes/no popup with yes, tap, then
        /// wait five more frames.
        /// </summary>
        private static readonly string[] s_toStartScreen = { "frames 5", "send PopupYesNo OnYesPressed", "tap", "frames 5" };

        /// <summary>A save folder whose tutorial is complete, so a tap leads to the start screen.</summary>
        private static string TutorialDoneSave()
        {
            // The first completion mark is made while this session's program is booted on its
            // folder, so later sessions on that folder start past the tutorial.
            PlayerSession session = new PlayerSession();
            session.Run("frames 1");
            FtueSystem.Instance.SetFtueFirstPlayComplete();
            return session.SaveFolder;
        }

        private static string OnStartScreen(string save, params string[] commands)
        {
            PlayerSession session = new PlayerSession(save);
            // Run returns only what its own call printed, so the two pieces together hold exactly
            // the launch output followed by the commands' output.
            return session.Run(s_toStartScreen) + session.Run(commands);
        }

        [Fact]
        public void SoundSwitchedOffInSettingsStaysOffAfterARestart()
        {
            string save = TutorialDoneSave();

            // Opens settings and switches sound effects off; the toggle-off sound plays as it is
            // switched.
            string first = OnStartScreen(save, "send StartScreen OnSettingsPressed", "send AudioToggle OnToggleSFX", "seconds 1");
            Assert.Contains("[Audio] play toggleOff", first);

            // A second launch on the same save reopens settings and presses the email button. The
            // mailto line proves the commands ran, and the missing [Audio] lines show that no
            // sound played.
            string second = new PlayerSession(save).Run("frames 5", "tap", "frames 5", "send StartScreen OnSettingsPressed", "send m_settingsObject OnEmailPressed");
            Assert.Contains("OpenURL: mailto:", second);
            Assert.DoesNotContain("[Audio]", second);
        }

        [Theory]
        [InlineData("3", "OpenURL: mailto:feedback@example.com")]
        [InlineData("4", "OpenURL: https://store.example/app-page")]
        public void RatingAboveTheThresholdGoesToTheStoreOtherwiseToTheFeedbackEmail(string stars, string opened)
        {
            // The chosen star count is pressed on the rating popup, two seconds pass, and then the
            // choice is confirmed.
            string output = OnStartScreen(TutorialDoneSave(), "send StartScreen HandleShowRateApp",
                "send RateUsPopUpSpillz(Clone) OnStarPressed " + stars, "seconds 2", "send RateUsPopUpSpillz(Clone) OnConfirmPressed");

            // With 3 stars the feedback email opens and with 4 the store page opens, so the
            // threshold lies between them. Both ratings are logged with their number.
            Assert.Contains("rate_us_pressed rating=" + stars, output);
            Assert.Contains(opened, output);
        }

        [Fact]
        public void NoAdsPurchaseIsAnsweredUnpaidSoAdsStayOn()
        {
            // Tries to buy no-ads, then asks settings to restore purchases.
            string output = OnStartScreen(TutorialDoneSave(), "send StartScreen OnNoAdsPressed", "send m_noAdsObject OnBuyPressed",
                "send StartScreen OnSettingsPressed", "send m_settingsObject OnRestorePurchases");

            Assert.Contains("[NoAds] purchase Failed", output);
            Assert.Contains("[Store] restore purchases: 0 restored", output);
            // The purchase is answered as failed and nothing is restored, so no-ads stays unbought
            // and ads stay enabled.
            Assert.False(Kanga.Market.ProductManager.Instance.HasPurchasedNoAds());
            Assert.True(Core.Ads.AdsManager.Instance.GetAdsEnabled());
        }

        [Fact]
        public void ArLevelStartsOnceTheCameraIsGrantedAndTheDeniedCaseShowsTheCameraPanel()
        {
            // AR support is switched on just for this test; the finally block puts all three
            // device flags back so later tests see their defaults.
            DeviceCapabilities.ArSupported = true;
            try
            {
                DeviceCapabilities.GrantsCamera = false;
                string denied = OnStartScreen(TutorialDoneSave(), "send StartScreen OnARPressed", "show");
                Assert.Contains("TextCameraAccess: AR needs camera access", denied);

                // Clears the camera answer left by the denied run before the granted run asks
                // again.
                DeviceCapabilities.CameraGranted = null;
                DeviceCapabilities.GrantsCamera = true;
                string granted = OnStartScreen(TutorialDoneSave(), "send StartScreen OnARPressed", "show",
                    "send ChallengeLevelSelectScreen OnLevelPressed 0", "frames 5");
                // Pressing level 0 shows it as level 1 and pushes the gameplay screen, but the
                // star requirement does not appear yet.
                Assert.Contains("m_levelCountText: 1", granted);
                Assert.Contains("push GameplayScreen", granted);
                Assert.Null(UnityEngine.EngineHost.Find("m_starRequirement"));

                // The star requirement only appears after a surface has been detected and the
                // platform placed.
                DeviceCapabilities.ReportAr("surface detected");
                DeviceCapabilities.ReportAr("platform placed");
                Assert.NotNull(UnityEngine.EngineHost.Find("m_starRequirement"));
            }
            finally
            {
                DeviceCapabilities.ArSupported = false;
                DeviceCapabilities.GrantsCamera = false;
                DeviceCapabilities.CameraGranted = null;
            }
        }
    }
}
