/*
 * Plays an Animator state by scrubbing its normalized time from the deltaTime the base class
 * provides, rather than letting the Animator advance it. Play starts the state at 0 and launches a
 * coroutine. At the end of the frame, that coroutine reads the clip length and loop flag and
 * enables playback. Update then advances the elapsed time each frame until it reaches the length,
 * calls the completion handler, and replays if the state loops.
 */
using System.Collections;
using UnityEngine;

public class TimeScaleIndependentAnimation : TimeScaleIndependentUpdate
{
    public bool m_playOnStart;

    System.Action m_currentCompletionHandler;
    float m_elapsedTime;
    bool m_playing;

    Animator m_animation;
    float m_animationLength;
    string m_animationName;
    bool m_loop;

    Coroutine m_coroutine;

    public bool IsPlaying
    {
        get
        {
            return m_playing;
        }
    }

    public void Play(string animationName, System.Action completionHandler = null)
    {
        m_currentCompletionHandler = completionHandler;

        m_elapsedTime = 0;
        m_animationName = animationName;
        if (m_animation == null)
        {
            m_animation = GetComponent<Animator>();
        }

        m_animation.Play(m_animationName, 0, 0);
        // Only one pending coroutine is kept, so a quick replay refreshes length and loop once.
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
        m_coroutine = StartCoroutine(OneFrameDelayedAction());
    }       

    IEnumerator OneFrameDelayedAction()
    {
        // required to ensure the coroutine waits for at least one 'Update' to pass so animation actually plays
        yield return new WaitForEndOfFrame();
        var info = m_animation.GetCurrentAnimatorStateInfo(0);
        m_animationLength = info.length;
        m_loop = info.loop;
        m_playing = true;
        m_coroutine = null;
    }

    protected override void Update()
    {
        base.Update();

        if (m_playing)
        {
            m_elapsedTime += deltaTime;
            // Normalized time, e.g. 0.5 s into a 2 s clip gives 0.25.
            float p = m_elapsedTime / m_animationLength;

            if (m_elapsedTime >= m_animationLength)
            {
                m_playing = false;
                m_elapsedTime = 0;                  
                if (m_currentCompletionHandler != null)
                {
                    m_currentCompletionHandler();
                }

                // The same handler is passed on, so it runs at the end of every loop. Playback
                // then pauses one frame until the new coroutine runs.
                if (m_loop)
                {
                    // replay!
                    Play(m_animationName, m_currentCompletionHandler);
                }
            }
            else
            {
                m_animation.Play(m_animationName, -1, p);
            }
        }
    }   
}
