/*
 * Shows the end-of-challenge result text and passes animation events to the owner through a share
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Localisation;
using Core.Audio;
using TMPro;
using System;

public class ChallengeComplete : SpillzBaseBehaviour
{
    const string OUTRO_ANIM = "ChallengeEndFinishedState";

	[SerializeField] Text m_completedText;
    [SerializeField] GameObject m_perfectVFX;
	[SerializeField] StarsWidget m_starsWidget;
    private Action m_shareMomentCallback;

	/// <summary>
	/// Priority decides the text: perfect beats any star count, and zero stars means failed. The
	/// perfect effect is spawned only when one is assigned.
	/// </summary>
	public void Initialise(int starsAwarded, bool isAR, bool wasPerfect = false)
	{
        if (wasPerfect)
        {
            m_completedText.text = TextManager.Get("ChallengeComplete.LevelPerfect");
            if (m_perfectVFX)
            {
                Instantiate(m_perfectVFX);
            }
        }
        else if (starsAwarded > 0)
        {
            m_completedText.text = TextManager.Get("ChallengeComplete.LevelComplete");
        }
        else
        {
            m_completedText.text = TextManager.Get("ChallengeComplete.LevelFailed");
        }
    }

    /// <summary>
    /// Called from an animation event. It switches the animator on this object to the outro state.
    /// </summary>
    public void AnimEventChallengeOutro()
    {
        Animator animator = gameObject.GetComponent<Animator>();

        animator.Play(OUTRO_ANIM);
    }

    public void AnimEventShareMoment()
    {
        if (m_shareMomentCallback != null)
        {
            m_shareMomentCallback();
        }
    }

    /// <summary>
    /// Calling this with no argument clears the callback, so later share events do nothing.
    /// </summary>
    public void SetShareMomentCallback(Action callback = null)
    {
        m_shareMomentCallback = callback;
    }

    public bool IsAnimating()
    {
        // Busy state comes only from the stars widget.
        return m_starsWidget.IsAnimating();
    }
}
