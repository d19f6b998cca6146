using Core.Utils;

namespace Evrario
{
    /// <summary>The framework's view of the one settings object SpillzGameSettingsManager keeps.</summary>
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        public GameSettings GetGameSettings()
        {
            return SpillzGameSettingsManager.Instance.GetGameSettings();
        }
    }
}
