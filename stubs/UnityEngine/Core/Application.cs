// Stands in for Unity's engine: Application (Android player), Screen and the scene manager.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath { get; internal set; } = AppContext.BaseDirectory;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static int targetFrameRate = -1;

        public static NetworkReachability internetReachability => EngineHost.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);

        public static void Quit() => Console.Out.WriteLine("Application.Quit");

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown;
        public static bool autorotateToLandscapeLeft;
        public static bool autorotateToLandscapeRight;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
