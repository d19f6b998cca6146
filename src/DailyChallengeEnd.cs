using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result panel of the daily challenge: records today's result and leads home or to a retry.
/// </summary>
public class DailyChallengeEnd : BaseBehaviour
{
    [SerializeField] private Text m_timeText;
    [SerializeField] private Text m_ballsText;

    private GameplayScreen m_screen;

    public void Configure(float time, int numBalls, GameplayScreen screen)
    {
        m_screen = screen;
        m_timeText.text = time.ToString("F1");
        m_ballsText.text = numBalls.ToString();
        MonoSingleton<DailyChallenges>.Instance.SetDailyChallengeTime(time);
        MonoSingleton<DailyChallenges>.Instance.SetDailyChallengeBalls(numBalls);
    }

    public void OnHomePressed()
    {
        m_screen.OnGameOverQuitPressed();
    }

    public void OnRetryPressed()
    {
        MonoSingleton<DailyChallenges>.Instance.PlayTodaysChallenge();
    }
}
