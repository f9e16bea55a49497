namespace libmpv.Host
{
    /// <summary>
    /// Represents the current playback status.
    /// </summary>
    public enum PlaybackStatus
    {
        /// <summary>
        /// The media is stopped.
        /// </summary>
        Stopped = 0,

        /// <summary>
        /// The media is loading.
        /// </summary>
        Loading = 1,

        /// <summary>
        /// The media is playing.
        /// </summary>
        Playing = 2
    }
}
