/*
 * Shows a level's three star thresholds before play, optionally with a timer and a boss label, and
 * resumes the game when the player presses start. Enabling plays a sound and turns off shape
 * interaction; Configure fills the texts; OnStartPressed hides the popup, unpauses gameplay and
 * its audio channel, then runs the callback stored by SetCallBack, if any.
 */
using Assets.ProFlares;
using Core;
using Core.Audio;
using Core.Events;
using Core.Utils;
using DigitalOpus.MB.Core;
using DigitalOpus.MB.Core.SceneStitcher;
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class StarRequirementPopup : SpillzBaseBehaviour
{
    [SerializeField]
    private Text m_text1StarRequirement;

    [SerializeField]
    private Text m_text2StarRequirement;

    [SerializeField]
    private Text m_text3StarRequirement;

    [SerializeField]
    private GameObject m_timerGameObject;

    [SerializeField]
    private GameObject m_starObject;

    [SerializeField]
    private GameObject m_bossLevelText;

    [SerializeField]
    private Text m_timerText;

    private const string SFX_PRESSED_START = "start";
    private const string SFX_LEVEL_SELECTED = "showStarRequirements";
    /// <summary>
    /// Used as a pair of vertical offsets, not a position: x becomes the top offset and y the
    /// bottom one.
    /// </summary>
    private Vector2 TIMED_STAR_LOCATION = new Vector2(-1055.75f, 779.75f);

    private Action m_callBack;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Play the sfx
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_LEVEL_SELECTED);
        // Disable the ball interactions
        GameplayEvents.SendShapeInteractionEvent(false);
    }

    public void Configure(Level level, float time = 0, bool isBossLevel = false)
    {
        m_text1StarRequirement.text = level.GetStarRequirement(0).ToString();
        m_text2StarRequirement.text = level.GetStarRequirement(1).ToString();
        m_text3StarRequirement.text = level.GetStarRequirement(2).ToString();

        // Zero means the level is untimed; Approximately avoids an exact float comparison.
        if (!Mathf.Approximately(time, 0))
        {
            m_timerGameObject.SetActive(true);

            m_timerText.text = time.ToString();
            RectTransform rectTransform = m_starObject.GetComponent<RectTransform>();
            // With a timer shown, the star block's top offset is set to -1055.75 and its bottom
            // offset to 779.75, keeping its horizontal offsets.
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, TIMED_STAR_LOCATION.x);
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, TIMED_STAR_LOCATION.y);
        }

        m_bossLevelText.SetActive(isBossLevel);
    }

    public void OnStartPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_START);
        // Hidden before the callback runs, so the callback sees the popup already inactive.
        gameObject.SetActive(false);

        // Turn pause off
        GameplayEvents.SendGamePausedEvent(false);
        MonoSingleton<AudioManager>.Instance.UnpauseChannel(AudioChannels.gameplay);

        // The callback may be unset, in which case starting only unpauses.
        if (m_callBack != null)
        {
            m_callBack();
        }
    }

    public void SetCallBack(Action callBack)
    {
        m_callBack = callBack;
    }
}
