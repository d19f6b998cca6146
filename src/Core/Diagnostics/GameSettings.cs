namespace Core.Diagnostics
{
    /// <summary>
    /// The version shown by the debug panel, split from Core.Utils.Application's version
    /// ("1.1.8.3542" gives "1.1.8" and "3542").
    /// </summary>
    public static class GameSettings
    {
        public static string m_GameVersion = Core.Utils.Application.GetApplicationVersion(3);
        public static string m_MajorBuildNumber = Core.Utils.Application.GetApplicationVersion().Substring(m_GameVersion.Length + 1);
    }
}
