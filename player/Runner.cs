/*
 * Drives the game without a device. Boot builds the camera, the canvases and the bootstrap object
 * and runs its first frame. Execute then turns one text command at a time into simulated input,
 * physics contacts, ad, device and Facebook outcomes, or dumps of the visible screens and saved
 * files. Most commands end by running one frame through EngineHost, so the game reacts before the
 * next line is read. Every message goes to the writer given to the constructor, and each command
 * is echoed first with a '>' prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Does Unity's part: loads the scene's one root object (SpillzBootstrap with its serialized
    /// fields), runs frames and passes on what a person does, one command at a time.
    /// </summary>
    public class Runner
    {
        private readonly TextWriter m_out;

        public Runner(TextWriter output)
        {
            m_out = output;
        }

        public GameObject Root { get; private set; }

        public void Boot(string saveFolder)
        {
            // The folder must exist before EngineHost.Reset is handed it and before anything is
            // saved into it.
            Directory.CreateDirectory(saveFolder);
            EngineHost.Reset(saveFolder);
            Facebook.Unity.FB.Relaunch();
            m_out.WriteLine("[Player] save folder " + saveFolder);

            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Gameplay/CameraTracker"));
            Canvas rootCanvas = new GameObject("RootCanvas").AddComponent<Canvas>();
            Canvas gameplayCanvas = new GameObject("GameplayCanvas").AddComponent<Canvas>();

            Root = new GameObject("SpillzBootstrap");
            // The root stays inactive while its fields are filled in by reflection, so the
            // bootstrap's Awake and OnEnable run only when it is activated, with every reference
            // already in place.
            Root.SetActive(false);
            SpillzBootstrap bootstrap = Root.AddComponent<SpillzBootstrap>();
            SetField(bootstrap, "m_rootCanvas", rootCanvas);
            SetField(bootstrap, "m_gameplayCanvas", gameplayCanvas);
            SetField(bootstrap, "m_firstScreen", Resources.Load<SplashScreen>("Prefabs/Screens/SplashScreen"));
            SetField(bootstrap, "m_audioManager", Resources.Load<GameObject>("AudioManager"));
            SetField(bootstrap, "m_accelControls", Resources.Load<GameObject>("AccelControls"));
            SetField(bootstrap, "m_themeManager", Resources.Load<GameObject>("InventoryItemThemeManager"));
            // The field's own type is built with its parameterless constructor, so this works
            // whatever that type is.
            SetField(bootstrap, "m_gdprData", Activator.CreateInstance(FieldOf(bootstrap, "m_gdprData").FieldType));
            Root.SetActive(true);
            // One frame runs so the bootstrap's first frame is done before any command.
            EngineHost.RunFrames(1);
        }

        public void Execute(string line)
        {
            string text = line.Trim();
            // Everything from a '#' on is a comment; a line left empty after that is ignored
            // without an echo.
            int hash = text.IndexOf('#');
            if (hash >= 0)
            {
                text = text.Substring(0, hash).Trim();
            }
            if (text.Length == 0)
            {
                return;
            }

            // A null separator array splits on any whitespace and empty entries are dropped, so
            // runs of spaces or tabs count as one. A command with too few arguments throws when an
            // index is out of range, and Main prints that.
            string[] parts = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            m_out.WriteLine("> " + text);
            switch (parts[0])
            {
                case "frames":
                    EngineHost.RunFrames(int.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "seconds":
                    EngineHost.RunSeconds(float.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    EngineHost.PressMouse();
                    EngineHost.RunFrames(1);
                    break;
                case "back":
                    EngineHost.PressKey(KeyCode.Escape);
                    EngineHost.RunFrames(1);
                    break;
                case "send":
                    // Words after the method name are joined back with single spaces into one
                    // string argument; for example 'send Menu Open level 3' calls Open with 'level
                    // 3'.
                    Send(parts[1], parts[2], parts.Length > 3 ? string.Join(" ", parts.Skip(3)) : null);
                    break;
                case "enter":
                case "exit":
                case "hit":
                case "stay":
                    // stay is routed here as well as the three contact kinds the method's summary
                    // names.
                    Physics(parts);
                    break;
                case "mouse":
                    // Only sets the pointer position; unlike most commands it runs no frame.
                    EngineHost.MousePosition = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), 0f);
                    break;
                case "move":
                    // Moves the object vertically only, by the given amount relative to where it
                    // is now.
                    Require(parts[1]).transform.position += new Vector3(0f, float.Parse(parts[2], CultureInfo.InvariantCulture), 0f);
                    EngineHost.RunFrames(1);
                    break;
                case "tilt":
                    EngineHost.Acceleration = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), 0f, 0f);
                    // The frames of one physics step, in which Accelerometer tilts the gravity.
                    EngineHost.RunSeconds(Time.fixedDeltaTime);
                    m_out.WriteLine("[Player] gravity " + Physics2D.gravity);
                    break;
                case "online":
                    EngineHost.Online = true;
                    break;
                case "offline":
                    EngineHost.Online = false;
                    break;
                case "ad":
                    Ad(parts[1]);
                    break;
                case "device":
                    Device(parts);
                    break;
                case "facebook":
                    // facebook fail QUERY | facebook ok: graph requests starting with QUERY fail, or none.
                    Facebook.Unity.FB.FailingQuery = parts[1] == "fail" ? parts[2] : null;
                    break;
                case "show":
                    Show();
                    break;
                case "prefs":
                    Prefs();
                    break;
                default:
                    m_out.WriteLine("[Player] unknown command " + parts[0]);
                    break;
            }
        }

        private void Send(string objectName, string method, string arg)
        {
            // SendMessage is called without an argument when none was given, so the target method
            // can take no parameter.
            GameObject target = Require(objectName);
            if (arg == null)
            {
                target.SendMessage(method);
            }
            else
            {
                target.SendMessage(method, arg);
            }
            EngineHost.RunFrames(1);
        }

        /// <summary>enter|exit|hit OBJECT OTHER [COUNT]: with the first COUNT active objects named OTHER.</summary>
        private void Physics(string[] parts)
        {
            GameObject first = Require(parts[1]);
            // Without a fourth word the contact happens with one object.
            int count = parts.Length > 3 ? int.Parse(parts[3], CultureInfo.InvariantCulture) : 1;
            // Candidates are every active object with a matching name other than the first object
            // itself, in the order FindObjectsOfType returns them; asking for more than exist uses
            // all of them.
            GameObject[] others = UnityEngine.Object.FindObjectsOfType<Transform>()
                .Select(t => t.gameObject)
                .Where(o => o.name == parts[2] && o.activeInHierarchy && o != first)
                .Take(count)
                .ToArray();
            // No match at all throws rather than doing nothing, so a script never goes on after a
            // contact that did not happen.
            if (others.Length == 0)
            {
                throw new InvalidOperationException("no active object named " + parts[2]);
            }
            foreach (GameObject other in others)
            {
                // A contact is sent for every chosen object in turn before a single frame is run;
                // any command other than enter, exit or stay becomes a collision.
                if (parts[0] == "enter")
                {
                    EngineHost.TriggerEnter2D(first, other);
                }
                else if (parts[0] == "exit")
                {
                    EngineHost.TriggerExit2D(first, other);
                }
                else if (parts[0] == "stay")
                {
                    EngineHost.TriggerStay2D(first, other);
                }
                else
                {
                    EngineHost.CollisionEnter2D(first, other);
                }
            }
            m_out.WriteLine("[Player] " + parts[0] + " " + first.name + " with " + others.Length + " x " + parts[2]);
            EngineHost.RunFrames(1);
        }

        /// <summary>
        /// What the ad network reports on the provider: watched, skipped, failed, interstitial; a
        /// video outcome also answers the last showVideo of the Android activity.
        /// </summary>
        private void Ad(string outcome)
        {
            // An interstitial never answers a pending video. Any other outcome answers it once and
            // clears it, with watched mapped to Finished, skipped to Skipped and anything else to
            // Failed.
            if (outcome != "interstitial" && AndroidJavaObject.PendingVideo != null)
            {
                AnswerVideo(AndroidJavaObject.PendingVideo, outcome == "watched" ? Core.Ads.AdsManager.VideoResult.Finished
                    : outcome == "skipped" ? Core.Ads.AdsManager.VideoResult.Skipped : Core.Ads.AdsManager.VideoResult.Failed);
                AndroidJavaObject.PendingVideo = null;
            }
            Core.Ads.AdsProviderBase provider = Core.Ads.AdsManager.Instance.GetAdProvider();
            // The provider then gets the event sequence its network would raise; an outcome not
            // listed fires no provider event but still runs a frame.
            switch (outcome)
            {
                case "watched":
                    provider.onRewardedVideoAdOpened();
                    provider.onRewardedVideoAdRewarded(new Core.Ads.AdPlacement());
                    provider.onRewardedVideoAdClosed();
                    break;
                case "skipped":
                    provider.onRewardedVideoAdOpened();
                    provider.onRewardedVideoAdClosed();
                    break;
                case "failed":
                    provider.onRewardedVideoAdShowFailed(0, "no fill");
                    break;
                case "interstitial":
                    provider.onInterstitialAdOpened();
                    provider.onInterstitialAdClosed(string.Empty);
                    break;
            }
            EngineHost.RunFrames(1);
        }

        /// <summary>
        /// The activity calls back on the object it was handed: the callback the game holds for that
        /// video, with the result, or (watched only) without one. GameplayScreen1 and GameplayScreen2
        /// are the continue and the bonus spin of the GameplayScreen.
        /// </summary>
        private void AnswerVideo(string video, Core.Ads.AdsManager.VideoResult result)
        {
            // If no object has the exact name, the name without its last character is tried, so
            // 'GameplayScreen1' reaches the object 'GameplayScreen'. When neither exists the
            // answer is dropped without output.
            GameObject target = EngineHost.Find(video) ?? EngineHost.Find(video.Substring(0, video.Length - 1));
            if (target == null)
            {
                return;
            }
            m_out.WriteLine("[Player] video " + video + ": " + result);
            if (target.GetComponent<PopUpExtraBalls>() != null)
            {
                target.SendMessage("OnAdFinished", result);
            }
            else if (target.GetComponent<GameplayScreen>() != null && video != target.name)
            {
                // Reached only through the shortened name: a trailing '1' goes to OnAdResult and
                // any other suffix to OnBonusSpinResult, both with the result.
                target.SendMessage(video.EndsWith("1") ? "OnAdResult" : "OnBonusSpinResult", result);
            }
            else if (result == Core.Ads.AdsManager.VideoResult.Finished)
            {
                // Without a result passed along, only a finished video is answered: an
                // XPRewardScreen gets OnAdFinished1, a GameplayScreen found under its own name
                // gets OnSpoutReturnAd, and anything else gets OnAdFinished.
                target.SendMessage(target.GetComponent<XPRewardScreen>() != null ? "OnAdFinished1"
                    : target.GetComponent<GameplayScreen>() != null ? "OnSpoutReturnAd" : "OnAdFinished");
            }
        }

        /// <summary>device ar | device camera granted|denied | device surface detected|lost | device platform placed</summary>
        private void Device(string[] parts)
        {
            // 'ar' and 'camera' set capabilities directly; any other first word is reported
            // together with the second as one string, for example 'surface detected'.
            switch (parts[1])
            {
                case "ar":
                    global::Device.DeviceCapabilities.ArSupported = true;
                    break;
                case "camera":
                    global::Device.DeviceCapabilities.GrantsCamera = parts[2] == "granted";
                    break;
                default:
                    global::Device.DeviceCapabilities.ReportAr(parts[1] + " " + parts[2]);
                    break;
            }
            EngineHost.RunFrames(1);
        }

        private GameObject Require(string name)
        {
            // Every command that names an object goes through here, so a missing object throws and
            // Main prints the message.
            GameObject found = EngineHost.Find(name);
            if (found == null)
            {
                throw new InvalidOperationException("no active object named " + name);
            }
            return found;
        }

        private void Show()
        {
            // Lists each active Screen or popup, then its non-empty Text and TextMeshPro labels
            // and any star widgets among its children, one indented line each.
            foreach (MonoBehaviour shown in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .Where(b => (b is UI.Screen || b is PopupBase) && b.gameObject.activeInHierarchy))
            {
                m_out.WriteLine("[Show] " + shown.GetType().Name + " '" + shown.name + "'");
                foreach (Text label in shown.GetComponentsInChildren<Text>())
                {
                    WriteText(label.name, label.text);
                }
                foreach (TMPro.TextMeshProUGUI label in shown.GetComponentsInChildren<TMPro.TextMeshProUGUI>())
                {
                    WriteText(label.name, label.text);
                }
                foreach (StarsWidget stars in shown.GetComponentsInChildren<StarsWidget>())
                {
                    m_out.WriteLine("    stars: " + stars.GetStarsAwarded());
                }
            }
        }

        private void WriteText(string name, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                m_out.WriteLine("    " + name + ": " + text);
            }
        }

        private void Prefs()
        {
            // Every file under the persistent data path, subfolders included, is sorted by full
            // path and printed whole, so the output keeps a stable order between runs.
            foreach (string file in Directory.GetFiles(UnityEngine.Application.persistentDataPath, "*", SearchOption.AllDirectories).OrderBy(f => f))
            {
                m_out.WriteLine("[Prefs] " + Path.GetFileName(file) + ": " + File.ReadAllText(file));
            }
        }

        private static FieldInfo FieldOf(object target, string name)
        {
            // Looks up the field on the object's runtime type, public or not; a name that is not
            // found gives null, and SetField then throws.
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        private static void SetField(object target, string name, object value)
        {
            FieldOf(target, name).SetValue(target, value);
        }
    }
}
