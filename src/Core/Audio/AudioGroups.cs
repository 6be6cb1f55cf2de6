namespace Core.Audio
{
    /// <summary>
    /// The audio channels by number. Channel 0 takes the one-shots played without a channel.
    /// </summary>
    public static class CHANNEL
    {
        public const int BGM = 1;
        public const int UI = 2;
        public const int BGM_LOOP = 3;
    }

    /// <summary>
    /// Mixer groups of the game's sounds; each value is the number of its channel.
    /// </summary>
    public enum GameAudioGroups
    {
        UI = CHANNEL.UI,
        SHAPES = 4
    }
}
