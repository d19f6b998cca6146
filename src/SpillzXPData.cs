using Core.Utils;

/// <summary>
/// XP earned by a challenge level: a base amount for finishing plus one per ball left in the cup;
/// nothing when no ball is left.
/// </summary>
public class SpillzXPData : MonoSingleton<SpillzXPData>
{
    private const int XP_FOR_FINISHING = 10;

    public int XPToGive(string cupId, int levelIndex, int ballCount)
    {
        return ballCount <= 0 ? 0 : XP_FOR_FINISHING + ballCount;
    }
}
