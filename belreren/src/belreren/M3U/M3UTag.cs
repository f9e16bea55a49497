namespace belreren.M3U
{
    /// <summary>
    /// The M3U directive names, written after '#'.
    /// </summary>
    public static class M3UTag
    {
        public const string Header = "EXTM3U";
        public const string Extended = "EXTINF";
    }
}
