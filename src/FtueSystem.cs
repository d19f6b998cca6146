using Core.Utils;

/// <summary>
/// Whether the tutorial's first play is complete, kept in the save data.
/// </summary>
public class FtueSystem : MonoSingleton<FtueSystem>
{
    private const string FIRST_PLAY_COMPLETE = "ftue_first_play_complete";

    public bool GetFtueFirstPlayComplete()
    {
        return SaveDataManager.GetBool(FIRST_PLAY_COMPLETE, string.Empty, false);
    }

    public void SetFtueFirstPlayComplete()
    {
        SaveDataManager.SetBool(FIRST_PLAY_COMPLETE, string.Empty, true);
    }

    public FtueLevel GetFtueLevel()
    {
        return FindObjectOfType<FtueLevel>();
    }
}
