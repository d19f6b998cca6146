/// <summary>
/// Maps ScreenID values to prefab paths and forwards push, replace and replace-all requests to the
/// UI.ScreenManager singleton. A path set in SeasonalScreenNames at an index overrides the default
/// path at that index.
/// </summary>
public static class SpillzScreenManager
{
    public static string[] ScreenNames = new string[]{
        "NONE",
        "Prefabs/Screens/StartScreen",
        "Prefabs/Screens/GameplayScreen",
        "Prefabs/Screens/ShopScreen",
        "Prefabs/Screens/ChallengeLevelSelectScreen",
        "Prefabs/Screens/EndlessCupSelectionScreen",
        "Prefabs/Screens/ChallengeMapScreen",
    };

    /// <summary>
    /// Has the same length as ScreenNames; entries stay null unless they are set elsewhere, and a
    /// null entry falls back to the default path.
    /// </summary>
    public static string[] SeasonalScreenNames = new string[7];

    public static UI.Screen PushScreen(ScreenID screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);
        return Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.PushScreen(screenName, pushBehind);
    }

    public static UI.Screen ReplaceScreen(ScreenID screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);
        return Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.ReplaceScreen(screenName, pushBehind);
    }

    public static void ReplaceAllScreens(ScreenID screen)
    {
        string screenName = GetScreenName(screen);
        Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.ReplaceAllScreens(screenName);
    }

    private static string GetScreenName(ScreenID screen)
    {
        // The enum value is used directly as the array index, so it must be 0 to 6. For example,
        // if SeasonalScreenNames[3] held a path, that path would be returned instead of the shop
        // screen path.
        int screenIndex = (int) screen;
        if (SeasonalScreenNames[screenIndex] != null) {
            return SeasonalScreenNames[screenIndex];
        }
        return ScreenNames[screenIndex] == null ? "non-registered-screen"  :ScreenNames[screenIndex];
    }
}
