/*
 * Tests that run screens, popups, the loading overlay, the UI animator, a challenge result and the
 * XP bar in the engine host. They check both object state and the log lines these write. The
 * constructor resets the engine with a unique folder and subscribes a handler that stores each
 * logged message; Dispose removes it, so later tests do not write into this instance's list.
 * Destroyed objects are checked with == null, which Unity's overloaded equality reports as true
 * once an object is destroyed, even though the reference is still held. Several tests check that a
 * destroyed object lasts until the end of the current frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core.Utils;
using UI;
using UnityEngine;
using Xunit;
using Application = UnityEngine.Application;

namespace Game.Tests
{
    [Collection("Engine")]
    public class UITests : IDisposable
    {
        private readonly List<string> m_log = new List<string>();
        /// <summary>
        /// Held in a field so that Dispose removes the very same delegate; a new lambda would not
        /// match it.
        /// </summary>
        private readonly Application.LogCallback m_capture;

        public UITests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));
            EngineHost.Reset(folder);
            // Only the message text is kept; the stack and the log type are dropped.
            m_capture = (message, stack, type) => m_log.Add(message);
            Application.logMessageReceived += m_capture;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= m_capture;
        }

        private static ScreenManager Screens => MonoSingleton<ScreenManager>.Instance;

        [Fact]
        public void PushedScreenHidesTheOneBelowUntilItIsPopped()
        {
            UI.Screen splash = Screens.PushScreen("Prefabs/Screens/SplashScreen", false);
            // Before any frame has run the label is still at its starting height.
            Assert.Equal(0f, splash.transform.Find("TextTapToPlay").localPosition.y);
            EngineHost.RunFrames(1);
            // SplashScreen.Start ran before the first frame's Update.
            Assert.Equal(10f, splash.transform.Find("TextTapToPlay").localPosition.y);
            // One frame runs Start, which moves the label to 10 and hides the image's text.
            Assert.False(splash.transform.Find("Image/TextMeshPro Text").gameObject.activeSelf);

            UI.Screen reward = Screens.PushScreen(Resources.Load<GameObject>("Prefabs/Screens/XPRewardScreen").GetComponent<UI.Screen>());
            // Pushing the reward screen hides the splash screen below it.
            Assert.False(splash.gameObject.activeSelf);
            Assert.Same(reward, Screens.GetCurrentScreen());

            Screens.PopScreen();
            // The popped screen still exists during this frame and is destroyed only when the
            // frame ends.
            Assert.True(reward != null);
            EngineHost.RunFrames(1);
            Assert.True(reward == null);
            Assert.True(splash.gameObject.activeSelf);
            Assert.Same(splash, Screens.GetCurrentScreen());
            // The exact list, in order, with the stack shown after each change.
            Assert.Equal(new[]
            {
                "[Screens] push SplashScreen (stack: SplashScreen)",
                "[Screens] push XPRewardScreen (stack: SplashScreen > XPRewardScreen)",
                "[Screens] pop XPRewardScreen (stack: SplashScreen)",
            }, m_log.FindAll(l => l.StartsWith("[Screens]")));
        }

        [Fact]
        public void ReplaceByScreenIDDestroysTheOldScreenAtTheEndOfTheFrame()
        {
            UI.Screen splash = Screens.PushScreen("Prefabs/Screens/SplashScreen", false);
            EngineHost.RunFrames(1);

            // Replacing by screen ID returns the new screen at once, while the old splash stays
            // alive until the end of the frame.
            UI.Screen start = SpillzScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            Assert.IsType<StartScreen>(start);
            Assert.True(splash != null);
            // The no-ads button is still active until StartScreen.Start runs on the next frame.
            Assert.True(start.transform.Find("ButtonNoAds").gameObject.activeSelf);
            EngineHost.RunFrames(1);
            Assert.True(splash == null);
            // StartScreen.Start hid the no-ads button and wrote the label found by name.
            Assert.False(start.transform.Find("ButtonNoAds").gameObject.activeSelf);
            Assert.Equal(110, start.transform.Find("TextCount").GetComponent<UnityEngine.UI.Text>().fontSize);
            Assert.Contains("[Screens] replace StartScreen (stack: StartScreen)", m_log);
        }

        [Fact]
        public void PopupReportsThePressedButtonToItsOpener()
        {
            UI.Screen splash = Screens.PushScreen("Prefabs/Screens/SplashScreen", false);
            // Starts at -1 so that the assertion can tell "not called" apart from a pressed
            // button.
            int pressed = -1;
            PopupYesNo popup = PopupBase.ShowPopup<PopupYesNo>("Prefabs/PopUps/PopupYesNo", b => pressed = b);
            popup.Init("Title", "Message", null, null);
            // The popup is parented under the current screen.
            Assert.Same(splash.transform, popup.transform.parent);
            Assert.True(PopupBase.IsTherePopupActive());

            popup.OnNoPressed();
            EngineHost.RunFrames(1);

            // Pressing No reports 1 to the opener, and the popup is gone after the frame.
            Assert.Equal(1, pressed);
            Assert.True(popup == null);
            Assert.False(PopupBase.IsTherePopupActive());
        }

        [Fact]
        public void PopupClosedWithoutAButtonDoesNotCallBack()
        {
            Screens.PushScreen("Prefabs/Screens/SplashScreen", false);
            bool called = false;
            // Opened with a callback that only records whether it was called.
            PopUpDailyChallenge popup = PopupBase.ShowPopup<PopUpDailyChallenge>(PopUpDailyChallenge.PREFAB_NAME, b => called = true);

            // Closing without a button destroys the popup but never calls back.
            popup.ClosePopup();
            EngineHost.RunFrames(1);

            Assert.False(called);
            Assert.True(popup == null);
        }

        [Fact]
        public void UnbalancedLoadingReplyDoesNotKeepTheOverlayDown()
        {
            FullScreenLoading loading = MonoSingleton<FullScreenLoading>.Instance;
            loading.RequestSent();
            loading.RequestReceived();
            // StartScreen's ranking failure replies without a request.
            loading.RequestReceived();
            // After the unmatched reply, the next request still shows the overlay, so three lines
            // are logged rather than two.
            loading.RequestSent();

            Assert.Equal(new[] { "[Loading] shown", "[Loading] hidden", "[Loading] shown" },
                m_log.FindAll(l => l.StartsWith("[Loading]")));
        }

        [Fact]
        public void AnimationCallsBackWhenTheStateEndsUnlessReplaced()
        {
            UIAnimator animator = new GameObject("Anim").AddComponent<UIAnimator>();
            bool firstDone = false;
            bool secondDone = false;
            animator.PlayAnimation("In", () => firstDone = true, 0f, false);
            // "In" has run for half a second when "Out" replaces it, so the callback for "In" must
            // never fire.
            EngineHost.RunSeconds(0.5f);
            animator.PlayAnimation("Out", () => secondDone = true);
            EngineHost.RunSeconds(0.9f);
            // "Out" ends between 0.9 and 1.1 seconds after it starts, and only then does its
            // callback run.
            Assert.False(secondDone);
            EngineHost.RunSeconds(0.2f);

            Assert.False(firstDone);
            Assert.True(secondDone);
        }

        [Fact]
        public void APerfectLevelsResultSaysPerfect()
        {
            ChallengeComplete panel = UnityEngine.Object.Instantiate(Resources.Load<ChallengeComplete>("ChallengeComplete"));
            // A three-star result shows the text "Perfect!".
            panel.Initialise(3, false, true);
            Assert.Equal("Perfect!", panel.transform.Find("m_completedText").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void LevelUpOpensTheRewardScreenAndHoldsTheBarUntilItCloses()
        {
            UI.Screen start = SpillzScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            EngineHost.RunFrames(1);
            XPBar bar = start.transform.Find("m_XPBarGO").GetComponent<XPBar>();
            // Gives exactly the XP still needed, so one frame later the level-up opens the reward
            // screen over the start screen.
            Core.XP.XPManager.Instance.GiveXP(Core.XP.XPManager.Instance.GetXPForNextLevel());
            EngineHost.RunFrames(1);

            XPRewardScreen reward = Assert.IsType<XPRewardScreen>(Screens.GetCurrentScreen());
            Assert.False(start.gameObject.activeSelf);
            Assert.True(bar.GetHasLeveledUp());
            bool interrupted = false;
            // The bar has levelled up, so the interrupt callback is held back and not called yet.
            bar.InterruptBar(() => interrupted = true, true);
            Assert.False(interrupted);

            EngineHost.RunSeconds(1.1f);
            // The reward screen is closed after its opening time; another 1.1 seconds let it
            // leave.
            reward.OnClosePressed();
            EngineHost.RunSeconds(1.1f);

            // Once the reward screen has closed, the held callback runs, the level-up flag clears
            // and the start screen is current and visible again.
            Assert.True(interrupted);
            Assert.False(bar.GetHasLeveledUp());
            Assert.Same(start, Screens.GetCurrentScreen());
            Assert.True(start.gameObject.activeSelf);
            Assert.True(reward == null);
        }
    }
}
