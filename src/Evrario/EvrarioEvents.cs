using System;

namespace Evrario.Utils
{
    /// <summary>Framework events; KangaEvents is the same hub under its older name.</summary>
    public class EvrarioEvents
    {
        public static event Action GameSettingsUpdated;

        public static void SendGameSettingsUpdated()
        {
            if (GameSettingsUpdated != null)
            {
                GameSettingsUpdated();
            }
        }
    }
}
