/*
 * Exercises single game components, some built in code, some instantiated from Resources prefabs,
 * and some driven through PlayerSession command strings. Each test resets the engine host to its
 * own temporary folder and adds a handler to Application.logMessageReceived that collects messages
 * into m_log. Several tests use those log lines as the only visible trace of haptics, analytics
 * and plugin calls. Dispose removes the handler and puts Time.timeScale back to 1, because both
 * are static and some tests change the time scale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Core.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Application = UnityEngine.Application;

namespace Game.Tests
{
    public class ComponentTests : IDisposable
    {
        /// <summary>
        /// Collects every logged message in arrival order, and some tests assert by index.
        /// </summary>
        private readonly List<string> m_log = new List<string>();
        private readonly Application.LogCallback m_capture;
        /// <summary>
        /// A unique folder for each instance; the native share test expects its image file to be
        /// written here.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "component-tests-" + Guid.NewGuid().ToString("N"));

        public ComponentTests()
        {
            EngineHost.Reset(m_folder);
            m_capture = (message, stack, type) => m_log.Add(message);
            Application.logMessageReceived += m_capture;
        }

        /// <summary>
        /// The log event is static, so the handler must be removed, or later tests would keep
        /// filling this list.
        /// </summary>
        public void Dispose()
        {
            Application.logMessageReceived -= m_capture;
            Time.timeScale = 1f;
        }

        [Fact]
        public void SplashBallsSpawnFallAndAreCleanedUp()
        {
            PlayerSession session = new PlayerSession(m_folder);
            // Asking 10 balls to enter is expected to report only 6 entering.
            string output = session.Run("seconds 4.5", "enter SplashCollider SplashBall 10", "frames 1");

            Assert.Contains("enter SplashCollider with 6 x SplashBall", output);
            // One frame later no "SplashBalls(Clone)" object is left to enter, so the runner
            // throws.
            Assert.Throws<InvalidOperationException>(() => session.Runner.Execute("enter SplashCollider SplashBalls(Clone)"));
        }

        [Fact]
        public void ShapeMaskBuildsItsMaterial()
        {
            GameObject go = new GameObject("Masked");
            // The object is kept inactive until the scale, sprite and mask are set, because Unity
            // defers the component start-up callbacks of inactive objects until they are
            // activated.
            go.SetActive(false);
            go.transform.localScale = new Vector3(-1f, 1f, 1f);
            Image image = go.AddComponent<Image>();
            image.sprite = new Sprite { rect = new Rect(0f, 0f, 128f, 64f) };
            Texture2D mask = new Texture2D(256, 256);
            go.AddComponent<ShapeMask>().SetMask(mask);
            go.SetActive(true);

            Material material = image.material;
            Assert.Same(mask, material.GetTexture("_Mask"));
            // The 256 by 256 mask over a 128 by 64 sprite gives factors of 256 / 128 = 2 and 256 /
            // 64 = 4. The negative x scale gives _FlipX = 1.
            Assert.Equal((2f, 4f, 1f), (material.GetFloat("_FactorX"), material.GetFloat("_FactorY"), material.GetFloat("_FlipX")));
            // _Repeat is cleared by hand and is expected to be 3 again after one frame.
            material.SetFloat("_Repeat", 0f);
            EngineHost.RunFrames(1);
            Assert.Equal(3f, material.GetFloat("_Repeat"));
        }

        [Fact]
        public void HapticTriggerMapsEachType()
        {
            HapticTrigger trigger = new GameObject("Haptic").AddComponent<HapticTrigger>();
            // The values are visited in enum declaration order. With the "[Haptics] " prefix
            // stripped, the expected string gives one mapped name per value, then the warning
            // notification.
            foreach (HapticFeedbackManager.Type type in Enum.GetValues(typeof(HapticFeedbackManager.Type)))
            {
                trigger.TriggerLightImpactHapticFeedback(type);
            }
            trigger.TriggerHapticNotification(HapticFeedbackManager.HapticNotifier.Type.WARNING);

            Assert.Equal("SELECTION HEAVY_IMPACT MEDIUM_IMPACT LIGHT_IMPACT NOTIFICATION_WARNING", string.Join(" ", m_log).Replace("[Haptics] ", ""));
        }

        [Fact]
        public void ScrollViewHelpersScrollsOverAnEighthOfASecond()
        {
            ScrollViewHelpers helpers = UnityEngine.Object.Instantiate(Resources.Load<ScrollViewHelpers>("ScrollViewHelpers"));
            ScrollRect scroll = helpers.GetComponentInChildren<ScrollRect>();
            // At 60 frames a second the scroll takes 7.5 frames. After 3 frames (0.05 s) it is 0.4
            // of the way, so x = 0.4 × 80 = 32. After 8 frames it rests on the target and is no
            // longer scrolling.
            helpers.ScrollToPosition(new Vector2(80f, -40f));
            EngineHost.RunFrames(3);
            Assert.Equal(32f, scroll.content.localPosition.x, 3);
            EngineHost.RunFrames(5);
            Assert.Equal((80f, -40f), (scroll.content.localPosition.x, scroll.content.localPosition.y));
            Assert.False(helpers.GetScrollingToPos());

            // Going back from x = 80 to 0, three frames move it to 80 − 0.4 × 80 = 48.
            // StopScrolling freezes it there, and y stays at −40.
            helpers.ScrollToPositionX(0f);
            EngineHost.RunFrames(3);
            helpers.StopScrolling();
            EngineHost.RunFrames(5);
            Assert.Equal(48f, scroll.content.localPosition.x, 3);
            Assert.Equal(-40f, scroll.content.localPosition.y);
        }

        [Fact]
        public void TimeScaleIndependentAnimationEndsInUnscaledTimeAndLoops()
        {
            GameObject go = new GameObject("Animated");
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "Spin", length = 0.5f, isLooping = true } }
            };
            TimeScaleIndependentAnimation animation = go.AddComponent<TimeScaleIndependentAnimation>();
            // With a time scale of 0 only unscaled time advances, so any progress must come from
            // unscaled time.
            Time.timeScale = 0f;
            int ends = 0;

            // "Pop" is not among the controller's clips, yet it is expected to end once and then
            // stop playing.
            animation.Play("Pop", () => ends++);
            EngineHost.RunFrames(65);
            Assert.Equal(1, ends);
            Assert.False(animation.IsPlaying);

            // "Spin" lasts 0.5 s and loops. 65 frames are about 1.08 s at 60 fps, so it ends twice
            // (at 0.5 s and 1 s), bringing ends to 3, and it is still playing.
            animation.Play("Spin", () => ends++);
            EngineHost.RunFrames(65);
            Assert.Equal(3, ends);
            Assert.True(animation.IsPlaying);
        }

        [Fact]
        public void BallSpawner3DSpawnsInsideItsBox()
        {
            // The blank prefab's m_ball is a child of its own, as Unity's loader leaves an unset field here.
            BallSpawner3D prefab = Resources.Load<BallSpawner3D>("BallSpawner3D");
            // The prefab is overwritten to spawn 5 balls in a 4 by 2 area that is flat in z.
            JsonUtility.FromJsonOverwrite("{ \"m_numBalls\": 5, \"m_area\": { \"x\": 4, \"y\": 2, \"z\": 0 } }", prefab);
            Transform spawner = UnityEngine.Object.Instantiate(prefab).transform;
            EngineHost.RunFrames(1);

            // 5 spawned balls plus the prefab's own m_ball child make 6.
            Assert.Equal(6, spawner.childCount);
            foreach (Transform ball in spawner)
            {
                // The bounds are half the area, 4 / 2 = 2 and 2 / 2 = 1, so the balls must fall
                // inside a box centred on the spawner.
                Assert.True(Mathf.Abs(ball.localPosition.x) <= 2f && Mathf.Abs(ball.localPosition.y) <= 1f && ball.localPosition.z == 0f);
            }
        }

        [Fact]
        public void DebugOverlaysRunFromOnGui()
        {
            TextMeshProUGUI fpsText = UnityEngine.Object.Instantiate(Resources.Load<FPSCounter>("FPSCounter")).GetComponentInChildren<TextMeshProUGUI>();
            IMGUIDebug debug = new GameObject("IMGUIDebug").AddComponent<IMGUIDebug>();
            // The FPS text stays empty through the first six frames and is set on the seventh.
            EngineHost.RunFrames(6);
            Assert.Equal(string.Empty, fpsText.text);
            EngineHost.RunFrames(1);
            // A steady 60 fps reads 60 from the first frame on.
            Assert.StartsWith("16.7 ms (now:60 min:60 max:60 ", fpsText.text);

            Debug.Log("hello");
            debug.Log("Net", "a");
            debug.Log("Net", "b");
            // m_logContents is private, so it is read through reflection. A Debug.Log call becomes
            // the first entry, and two Log calls to the same "Net" key share one entry, joined by
            // a newline.
            var contents = (List<string>)typeof(IMGUIDebug).GetField("m_logContents", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(debug);
            Assert.Equal("Log : hello", contents[0].Split('\n')[0]);
            Assert.Equal("a\nb", contents[1]);
            // The overlays are expected to leave the time scale at 1.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AndroidNativeShareCallsThePlugin()
        {
            AndroidNativeShare.PostUrl("https://example.com/a", "look");
            AndroidNativeShare.PostImage("https://example.com/b", new byte[] { 1, 2, 3 });

            // PostImage writes the bytes to a single .jpg file in the app folder. The logged
            // plugin call ends with that file's path.
            string image = Assert.Single(Directory.GetFiles(m_folder, "*.jpg"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(image));
            Assert.Matches(@"Sharing\.PostURL\(NativeDelegate\d+, https://example\.com/a\)", m_log[0]);
            Assert.EndsWith(", https://example.com/b, " + image + ")", m_log[1]);
        }

        [Fact]
        public void EveryplayManagerSendsItsEvents()
        {
            // Recording does not start or stop here, but both analytics events are still logged
            // with their fields.
            Assert.False(EveryplayManager.Instance.StartRecording());
            Assert.False(EveryplayManager.Instance.StopRecording());
            EveryplayManager.Instance.SendReplayPressedAnalyticEvent("button");
            EveryplayManager.Instance.SendUploadAnalyticEvent("share", 7);

            Assert.Contains("[Analytics] replay_moment_clicked method=button", m_log);
            Assert.Contains("[Analytics] replay_moment_shared method=share video_id=7", m_log);
        }

        [Fact]
        public void SlowDeviceCheckRechecksOnANewThreshold()
        {
            // s_deviceType is a private static, so reflection sets it to -2, the unknown state,
            // before each check.
            FieldInfo state = typeof(SlowDeviceCheck).GetField("s_deviceType", BindingFlags.Static | BindingFlags.NonPublic);
            // The HapticTrigger only serves as a host component for StartCheck.
            HapticTrigger host = new GameObject("Checker").AddComponent<HapticTrigger>();

            // Each launch starts with the state unknown, as a fresh process does. A steady 60 fps is
            // slow under a threshold of 70.
            state.SetValue(null, -2);
            SpillzGameSettingsManager.Instance.GetGameSettings().slowDeviceCheckSettings.slowDeviceFrameThreshold = 70;
            SlowDeviceCheck.StartCheck(host);
            EngineHost.RunFrames(101);
            // 60 fps is below 70, so the device counts as slow. The check saves 0 together with
            // the threshold 70.
            Assert.Equal((0, 70), (PlayerPrefs.GetInt("device_speed_check"), PlayerPrefs.GetInt("device_speed_framerate")));

            state.SetValue(null, -2);
            SpillzGameSettingsManager.Instance.GetGameSettings().slowDeviceCheckSettings.slowDeviceFrameThreshold = 28;
            // The saved threshold 70 differs from the new 28, so a check is needed again. Once
            // started, it is no longer needed.
            Assert.True(SlowDeviceCheck.IsCheckNeeded());
            SlowDeviceCheck.StartCheck(host);
            Assert.False(SlowDeviceCheck.IsCheckNeeded());
            EngineHost.RunFrames(101);
            Assert.False(SlowDeviceCheck.IsSlowDevice());
            // 60 fps is not below 28, so it saves 1 with 28.
            Assert.Equal((1, 28), (PlayerPrefs.GetInt("device_speed_check"), PlayerPrefs.GetInt("device_speed_framerate")));

            state.SetValue(null, -2);
            SpillzGameSettingsManager.Instance.GetGameSettings().slowDeviceCheckSettings.slowDeviceFrameThreshold = 100000;
            Assert.True(SlowDeviceCheck.IsCheckNeeded());
            SlowDeviceCheck.StartCheck(host);
            EngineHost.RunFrames(101);

            state.SetValue(null, -2);
            // With the state unknown again and the saved threshold equal to the current 100000, no
            // check is needed, and the slow result is expected to come from what was saved.
            Assert.False(SlowDeviceCheck.IsCheckNeeded());
            Assert.True(SlowDeviceCheck.IsSlowDevice());
        }

        [Fact]
        public void DebugPanelGoesToTheLevelAndCupTyped()
        {
            // Finishes the tutorial path and taps through to the start screen before the panel is
            // used.
            new PlayerSession(m_folder, tutorialDone: true).Run("frames 30", "tap", "frames 30");
            DebuggingGUI panel = UnityEngine.Object.Instantiate(Resources.Load<DebuggingGUI>("DebuggingGUI"));
            int equipped = LevelManager.Instance.GetCurrentCupIndex();
            panel.ToggleState(true);
            panel.transform.Find("m_levelInput").GetComponent<InputField>().text = "2";
            panel.GoToLevel();
            // The typed level 2 becomes index 1. The cup stays the one already equipped while the
            // cup field is empty.
            Assert.Equal((1, equipped), (LevelManager.Instance.GetCurrentLevelIndex(), LevelManager.Instance.GetCurrentCupIndex()));

            panel.transform.Find("m_cupInput").GetComponent<InputField>().text = "3";
            panel.GoToLevel();
            // The typed cup 3 becomes index 2, and the level stays at 1.
            Assert.Equal((1, 2), (LevelManager.Instance.GetCurrentLevelIndex(), LevelManager.Instance.GetCurrentCupIndex()));
        }
    }
}
