// Stands in for Unity's engine: Animator records the state played; no clips run, no events fire.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private string m_name;

        internal AnimatorStateInfo(string name, float normalizedTime, AnimationClip clip)
        {
            m_name = name;
            this.normalizedTime = normalizedTime / clip.length;
            length = clip.length;
            loop = clip.isLooping;
        }

        public float length { get; }
        public bool loop { get; }
        public float normalizedTime { get; }

        /// <summary>
        /// Compares the exact state name only; Unity also accepts the name with its layer prefix.
        /// </summary>
        public bool IsName(string name) => m_name != null && m_name == name;
    }

    // A state plays the clip named like it; without one it lasts 1 s and does not loop.
    public class AnimationClip : Object
    {
        public float length = 1f;
        public bool isLooping;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        private string m_state;
        private float m_startNormalizedTime;
        private float m_startTime;

        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            m_state = stateName;
            m_startNormalizedTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
            m_startTime = Time.time;
        }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f)
        {
            // Unity takes fixedTime in seconds, but here it goes in as a fraction of the clip
            // length.
            Play(stateName, layer, fixedTime);
        }

        public void StopPlayback()
        {
        }

        public void SetBool(string name, bool value)
        {
            m_bools[name] = value;
        }

        public bool GetBool(string name) => m_bools.TryGetValue(name, out bool value) && value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == m_state) ?? new AnimationClip();
            return new AnimatorStateInfo(m_state, m_startNormalizedTime * clip.length + (Time.time - m_startTime) * speed, clip);
        }
    }
}
