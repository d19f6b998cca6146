using System;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Endless mode's cup choice: shows the chosen cup and its best distance, and starts the endless
/// arena with it.
/// </summary>
public class EndlessCupSelectionScreen : UI.Screen
{
    [SerializeField] private Text m_cupText;
    [SerializeField] private Text m_bestScoreText;

    protected override void Start()
    {
        base.Start();
        OnCupSelected(SpillzSaveManager.Instance.GetActiveCup());
    }

    public void OnCupSelected(string cupId)
    {
        int index = Array.FindIndex(LevelManager.Instance.GetCups(), cup => cup.Identifier == cupId);
        // Only an owned cup can be chosen, as everywhere else.
        if (index < 0 || !InventoryItemManager.Instance.HasItem(cupId))
        {
            return;
        }
        LevelManager.Instance.SetCurrentCupIndex(index);
        SpillzSaveManager.Instance.SetActiveCup(false, false, cupId);
        m_cupText.text = cupId;
        m_bestScoreText.text = SpillzSaveManager.Instance.GetEndlessScore(cupId).ToString();
    }

    public void OnPlayPressed()
    {
        GameplayScreen screen = (GameplayScreen)SpillzScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN);
        screen.Configure(LevelManager.Instance.LoadEndlessLevel(), false, true);
    }

    public void OnBackPressed()
    {
        SpillzScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
    }
}
