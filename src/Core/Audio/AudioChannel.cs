namespace Core.Audio
{
    /// <summary>
    /// One channel of the audio manager: whether it is paused and the clip it plays. Nothing is
    /// heard; the channel keeps what it was asked to play.
    /// </summary>
    public class AudioChannel
    {
        private bool m_paused = false;

        public string CurrentClip { get; private set; }
        public bool Looping { get; private set; }
        public string LastOneShot { get; private set; }

        public bool GetChannelPaused()
        {
            return m_paused;
        }

        public void SetPaused(bool paused)
        {
            m_paused = paused;
        }

        public void Play(string clipName, bool loop)
        {
            CurrentClip = clipName;
            Looping = loop;
            m_paused = false;
        }

        /// <summary>
        /// A one-shot is not played on a paused channel.
        /// </summary>
        public void PlayOneShot(string clipName)
        {
            if (!m_paused)
            {
                LastOneShot = clipName;
            }
        }
    }
}
