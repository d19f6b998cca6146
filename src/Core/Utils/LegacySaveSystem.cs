namespace Core.Utils
{
    /// <summary>
    /// Migrates an older save format. No earlier format exists for this game, so Touch finds
    /// nothing to migrate.
    /// </summary>
    public class LegacySaveSystem : MonoSingleton<LegacySaveSystem>
    {
    }
}
