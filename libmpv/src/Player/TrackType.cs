namespace libmpv.Player
{
    /// <summary>
    /// The keys of IMpvPlayer.TrackList: mpv's track types.
    /// </summary>
    public static class TrackType
    {
        public const string Video = "video";
        public const string Audio = "audio";
        public const string Subtitle = "sub";
    }
}
