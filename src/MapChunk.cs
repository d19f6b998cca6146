/*
 * Configure fills the chunk's 20 slots with global level indexes taken from chunkIndex. It unlocks
 * them against the cup's completed count and labels each with its number and star count. Buttons
 * are created on first use and reused on later calls, so their listeners are reset each time.
 */
using System;
using System.Collections.Generic;
using Core.Utils;
using SpillzServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One section of the challenge map: 20 level buttons ("Level&lt;n&gt;", n from 1) showing the
/// stars won with the cup; levels up to the first not completed can be played.
/// </summary>
public class MapChunk : BaseBehaviour
{
    private const int LEVELS_PER_CHUNK = 20;

    [SerializeField] private Color m_color = Color.white;

    private readonly List<Button> m_buttons = new List<Button>();

    public void Configure(SpillzLevel[] levels, SpillzWorld[] worlds, string cupId, int chunkIndex, Action<int> onLevelClicked, AdventureProgress[] friendsProgress)
    {
        ChallengesDataManager progress = ChallengesDataManager.Instance;
        int completed = progress.GetCompletedLevelCount(cupId);
        for (int i = 0; i < LEVELS_PER_CHUNK; ++i)
        {
            // For example, chunk 2, slot 3 gives levelIndex 43, which is shown as "Level44".
            int levelIndex = chunkIndex * LEVELS_PER_CHUNK + i;
            Button button = GetButton(i);
            button.name = "Level" + (levelIndex + 1);
            // A completed count N unlocks indexes 0 to N, so with 5 completed, index 5 (Level6)
            // can be played and index 6 cannot.
            button.interactable = levelIndex <= completed;
            button.GetComponent<Text>().text = (levelIndex + 1) + " " + new string('*', progress.GetLevelStars(cupId, levelIndex));
            // Removing the old listeners keeps a reused button from also firing the handler from
            // an earlier Configure.
            button.onClick.RemoveAllListeners();
            // levelIndex is declared inside the loop, so each lambda captures its own value rather
            // than the last one.
            button.onClick.AddListener(() => onLevelClicked(levelIndex));
        }
    }

    private Button GetButton(int i)
    {
        if (i < m_buttons.Count)
        {
            return m_buttons[i];
        }
        // A new button gets only a Text and a Button, parented without keeping its world position.
        GameObject buttonObject = new GameObject();
        buttonObject.transform.SetParent(transform, false);
        buttonObject.AddComponent<Text>();
        Button button = buttonObject.AddComponent<Button>();
        m_buttons.Add(button);
        return button;
    }

    public Color GetColor()
    {
        return m_color;
    }
}
