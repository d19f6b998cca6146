using System;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Tutorial pointing hand: a looping point, a one-shot "take a go" prompt, or the spout hint.
/// </summary>
public class FtueHand : BaseBehaviour
{
    private const string ANIM_TAKE_GO = "TakeGoPrompt";
    private const string ANIM_FTUE_LOOP = "FTUELoop";
    private const string ANIM_SPOUT = "SpoutHint";
    private const float TAKE_GO_TIME = 2f;

    [SerializeField] private Animator m_animator;

    public void SetPosition(Vector3 worldPos)
    {
        transform.position = worldPos;
    }

    public void ShowAsTakeGoPrompt(Action onFinished)
    {
        m_animator.Play(ANIM_TAKE_GO);
        Invoke(onFinished, TAKE_GO_TIME);
    }

    public void ShowAsFTUELoop()
    {
        m_animator.Play(ANIM_FTUE_LOOP);
    }

    public void PlaySpoutAnim()
    {
        m_animator.Play(ANIM_SPOUT);
    }
}
