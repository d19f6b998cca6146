/// <summary>
/// Game-mode values sent with analytics.
/// </summary>
public static class CommonGamePlayData
{
    public enum GameMode { NORMAL }
}
