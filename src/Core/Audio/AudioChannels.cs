namespace Core.Audio
{
    /// <summary>
    /// The audio channels; every other channel name (AudioManager.AudioIndex, AudioChannel,
    /// Channel) is one of these numbers.
    /// </summary>
    public static class AudioChannels
    {
        public const int music = 1;
        public const int ui = 2;
        public const int gameplay = 3;
    }
}
