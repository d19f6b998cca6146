using Core.Utils;

/// <summary>
/// Intro panel of the daily challenge, shown until play starts.
/// </summary>
public class DailyChallengeStart : BaseBehaviour
{
}
