using System;
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Plays a state on the Animator beside it and calls back when the state ends (its length, or
    /// 1 s without an Animator). A newer animation cancels the pending call back.
    /// </summary>
    public class UIAnimator : MonoBehaviour
    {
        private const float DEFAULT_LENGTH = 1f;

        private string m_state;
        private Action m_onFinished;
        private Coroutine m_playing;

        /// <summary>
        /// The state already playing is not restarted unless forced; the new call back then waits
        /// for its end.
        /// </summary>
        public void PlayAnimation(string state, Action onFinished = null, float normalizedTime = 0f, bool force = false)
        {
            m_onFinished = onFinished;
            if (m_playing != null && state == m_state && !force)
            {
                return;
            }
            if (m_playing != null)
            {
                StopCoroutine(m_playing);
            }
            m_state = state;
            float length = DEFAULT_LENGTH;
            Animator animator = GetComponent<Animator>();
            if (animator != null)
            {
                animator.Play(state, 0, normalizedTime);
                float stateLength = animator.GetCurrentAnimatorStateInfo(0).length;
                length = stateLength > 0f ? stateLength : DEFAULT_LENGTH;
            }
            m_playing = StartCoroutine(WaitForEnd(length * (1f - normalizedTime)));
        }

        private IEnumerator WaitForEnd(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            m_playing = null;
            Action onFinished = m_onFinished;
            m_onFinished = null;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
