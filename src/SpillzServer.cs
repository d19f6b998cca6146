using Core.Utils;

/// <summary>The game's name for the backend client, Evrario.Server.</summary>
public static class SpillzServer
{
    public static Evrario.Server Instance
    {
        get { return MonoSingleton<Evrario.Server>.Instance; }
    }
}
