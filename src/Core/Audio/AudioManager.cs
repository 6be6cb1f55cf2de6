using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// Plays the game's clips by name on numbered channels (see CHANNEL). Music plays on a channel
    /// until another clip replaces it; channels are paused and unpaused as a whole. There is no
    /// sound output: each channel records what it plays.
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager>
    {
        private const string KEY_SFX_ENABLED = "sfx_enabled";

        private readonly Dictionary<int, AudioChannel> m_channels = new Dictionary<int, AudioChannel>();

        /// <summary>
        /// The player's sound effects setting, on unless it was switched off.
        /// </summary>
        public bool SFXEnabled
        {
            get { return SaveDataManager.GetBool(KEY_SFX_ENABLED, true); }
        }

        public AudioChannel GetChannel(int channel)
        {
            AudioChannel audioChannel;
            if (!m_channels.TryGetValue(channel, out audioChannel))
            {
                audioChannel = new AudioChannel();
                m_channels[channel] = audioChannel;
            }
            return audioChannel;
        }

        /// <summary>
        /// Plays the clip on the channel after the delay in seconds, replacing what the channel
        /// played and unpausing it.
        /// </summary>
        public void Play(string clipName, int channel, float delay, bool loop)
        {
            if (delay > 0.0f)
            {
                StartCoroutine(PlayAfter(clipName, channel, delay, loop));
            }
            else
            {
                GetChannel(channel).Play(clipName, loop);
            }
        }

        public void PlayOneShot(string clipName, int channel = 0)
        {
            if (SFXEnabled)
            {
                GetChannel(channel).PlayOneShot(clipName);
            }
        }

        /// <summary>
        /// There is no volume to fade, so the channel pauses at once whatever the fade time.
        /// </summary>
        public void PauseChannel(int channel, float fadeTime = 0.0f)
        {
            GetChannel(channel).SetPaused(true);
        }

        public void UnpauseChannel(int channel, float fadeTime = 0.0f)
        {
            GetChannel(channel).SetPaused(false);
        }

        private IEnumerator PlayAfter(string clipName, int channel, float delay, bool loop)
        {
            yield return new WaitForSeconds(delay);
            GetChannel(channel).Play(clipName, loop);
        }
    }
}
