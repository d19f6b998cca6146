namespace Core.Ads
{
    /// <summary>
    /// The ad network's placement that a rewarded video was shown for, passed through the
    /// provider's rewarded and clicked events.
    /// </summary>
    public class AdPlacement
    {
    }
}
