/*
 * Runs a sound on/off button. On wake it plays the animator state that matches the audio manager's
 * current enabled flag. Each toggle flips that flag, reports the new value to analytics and plays
 * a transition animation. Switching audio off turns sound effects back on long enough for the off
 * click to play, then mutes them half a second later in a coroutine. Switching audio back on stops
 * that coroutine if it is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Localisation;
using EvrarioObjects;
using Spillz;
using Core.Audio;
using Core.Utils;
using Core.Analytics;

public class AudioToggle : SpillzBaseBehaviour
{
    private const string AUDIO_KEY = "audio";
    private const string ANIM_AUDIOON = "AudioOn";
    private const string ANIM_AUDIOOFF = "AudioOff";
    private const string ANIM_AUDIOON2OFF = "AudioOn2Off";
    private const string ANIM_AUDIOOFF2ON = "AudioOff2On";

    private const string SFX_AUDIO_OFF = "toggleOff";
    private const string SFX_AUDIO_ON = "toggleOn";

    private const float DELAY_FOR_TOGGLE_OFF_SFX = 0.5f;

    /// <summary>
    /// Keeps the pending delayed-mute coroutine so that a quick toggle back to on can stop it
    /// before it mutes effects.
    /// </summary>
    private IEnumerator m_turnOffSFXAfterADelayCoroutine = null;

    protected override void Awake()
    {
        base.Awake();

        SetInitialState();
    }

    private void SetInitialState()
    {
        if (MonoSingleton<AudioManager>.Instance.AudioEnabled)
        {
            m_uiAnimator.PlayAnimation(ANIM_AUDIOON);
        }
        else
        {
            m_uiAnimator.PlayAnimation(ANIM_AUDIOOFF);
        }
    }

    protected override void OnDisable()
    {

    }

    /// <summary>
    /// Enables effects so the off click is heard, waits DELAY_FOR_TOGGLE_OFF_SFX (0.5 s), then
    /// disables them again.
    /// </summary>
    private IEnumerator TurnOffSFXAfterADelay()
    {
        MonoSingleton<AudioManager>.Instance.SetSFXEnable(true, false);
        yield return new WaitForSeconds(DELAY_FOR_TOGGLE_OFF_SFX);
        MonoSingleton<AudioManager>.Instance.SetSFXEnable(false, false);
    }

    public void OnToggleSFX()
    {
        // Read before the flip, so true here means the player is switching audio off.
        bool audioOn = MonoSingleton<AudioManager>.Instance.AudioEnabled;

        MonoSingleton<AudioManager>.Instance.SetAudioEnable(!audioOn);

        //analytics
        Dispatcher.SendEvent("pause_menu_sound", "enabled", !audioOn);

        if(audioOn)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_AUDIO_OFF, (int)AudioManager.AudioIndex.SFX, 1.0f);

            m_turnOffSFXAfterADelayCoroutine = TurnOffSFXAfterADelay();
            StartCoroutine(m_turnOffSFXAfterADelayCoroutine);
            m_uiAnimator.PlayAnimation(ANIM_AUDIOON2OFF);
        }
        else
        {
            //make sure we dont still want to turn off the sfx from toggling off
            if(m_turnOffSFXAfterADelayCoroutine != null)
            {
                StopCoroutine(m_turnOffSFXAfterADelayCoroutine);
            }

            // Effects are enabled explicitly before the on click, because the delayed mute may
            // already have run and switched them off.
            MonoSingleton<AudioManager>.Instance.SetSFXEnable(true, false);
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_AUDIO_ON, (int)AudioManager.AudioIndex.SFX, 1.0f);
            m_uiAnimator.PlayAnimation(ANIM_AUDIOOFF2ON);
        }
    }
}
