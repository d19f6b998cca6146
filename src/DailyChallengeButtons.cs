using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily challenge buttons of the start screen and the map: play today's challenge or open
/// the history. Wiring them starts DailyChallenges, which then waits for completed challenges.
/// </summary>
public class DailyChallengeButtons : BaseBehaviour
{
    [SerializeField] private Button m_dailyPlayButton;
    [SerializeField] private Button m_dailyHistoryButton;

    protected override void Awake()
    {
        m_dailyPlayButton.onClick.AddListener(MonoSingleton<DailyChallenges>.Instance.PlayTodaysChallenge);
        m_dailyHistoryButton.onClick.AddListener(() => PopupBase.ShowPopup<PopupDailyChallengeHistory>(PopupDailyChallengeHistory.PREFAB_NAME));
    }
}
