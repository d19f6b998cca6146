/*
 * Keeps the on/off switches and the set of paused channels that decide whether a sound request is
 * logged as played; nothing is actually audible. Init reads both switches from PlayerPrefs when
 * the singleton first initialises. The setters write them back, though the SFX setter saves only
 * when asked to. Play checks the master switch and PlayOneShot checks the SFX switch, and both
 * skip any channel that PauseChannel has added until UnpauseChannel removes it.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// Plays sounds by name on numbered channels. There is no sound device: it logs what it plays.
    /// The master switch gates music (Play), the SFX switch gates one-shots; a paused channel
    /// plays nothing.
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager>
    {
        public enum AudioIndex
        {
            SFX = AudioChannels.ui,
            BALL = AudioChannels.gameplay
        }

        /// <summary>
        /// Both members map to the gameplay channel, so they are aliases of one number, and pausing
        /// either one pauses the other.
        /// </summary>
        public enum AudioChannel
        {
            GamePlay3D = AudioChannels.gameplay,
            GamePlay2D = AudioChannels.gameplay
        }

        public enum Channel
        {
            VFX = AudioChannels.ui
        }

        private const string AUDIO_ENABLED_KEY = "audio_enabled";
        private const string SFX_ENABLED_KEY = "sfx_enabled";

        private bool m_audioEnabled;
        private bool m_sfxEnabled;
        private readonly HashSet<int> m_pausedChannels = new HashSet<int>();

        public bool AudioEnabled
        {
            get { return m_audioEnabled; }
        }

        protected override void Init()
        {
            m_audioEnabled = PlayerPrefs.GetInt(AUDIO_ENABLED_KEY, 1) == 1;
            // The SFX switch defaults to the master switch's saved value. A player who turned all
            // audio off and never touched SFX therefore starts with SFX off too.
            m_sfxEnabled = PlayerPrefs.GetInt(SFX_ENABLED_KEY, m_audioEnabled ? 1 : 0) == 1;
        }

        public void SetAudioEnable(bool enabled)
        {
            m_audioEnabled = enabled;
            PlayerPrefs.SetInt(AUDIO_ENABLED_KEY, enabled ? 1 : 0);
        }

        public void SetSFXEnable(bool enabled, bool save)
        {
            m_sfxEnabled = enabled;
            if (save)
            {
                PlayerPrefs.SetInt(SFX_ENABLED_KEY, enabled ? 1 : 0);
            }
        }

        public void PlayOneShot(string sfx, int channel = AudioChannels.ui, float volume = 1f)
        {
            if (m_sfxEnabled && !m_pausedChannels.Contains(channel))
            {
                Debug.Log("[Audio] play " + sfx + " on channel " + channel);
            }
        }

        public void Play(string clip, int channel, int delay, bool loop, bool restart)
        {
            if (m_audioEnabled && !m_pausedChannels.Contains(channel))
            {
                Debug.Log("[Audio] play " + clip + " on channel " + channel + (loop ? " (loop)" : ""));
            }
        }

        /// <summary>
        /// Pausing takes effect on the next play request, and adding a channel that is already
        /// paused changes nothing.
        /// </summary>
        public void PauseChannel(int channel, float fade = 0f)
        {
            m_pausedChannels.Add(channel);
        }

        public void UnpauseChannel(int channel, float fade = 0f)
        {
            m_pausedChannels.Remove(channel);
        }
    }
}
