/*
 * Base screen that holds a serialized UIAnimator and plays named one-shot clips through the
 * AudioManager singleton.
 */
using Core.Utils;
using UnityEngine;

namespace UI
{
    public class Screen : BaseBehaviour
    {
        [SerializeField] protected UIAnimator m_uiAnimator;

        public void PlayAudioClip(string clipName)
        {
            MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(clipName);
        }
    }
}
