using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List of challenge levels (the AR ones when set so); a chosen level is played in a gameplay
/// screen pushed over this one, which pops back here.
/// </summary>
public class ChallengeScreen : UI.Screen
{
    [SerializeField] private Text m_levelCountText;

    private bool m_isAR;

    public void SetARChallenges(bool isAR)
    {
        m_isAR = isAR;
        m_levelCountText.text = LevelManager.Instance.GetLevelSettings(isAR).Length.ToString();
    }

    public void OnLevelPressed(string level)
    {
        GameplayScreen screen = (GameplayScreen)SpillzScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
        screen.Configure(LevelManager.Instance.LoadChallengeLevel(int.Parse(level), LevelManager.Instance.GetCurrentCupIndex(), m_isAR), m_isAR);
    }

    public void OnBackPressed()
    {
        MonoSingleton<UI.ScreenManager>.Instance.PopScreen();
    }
}
