namespace belreren
{
    public static class Constants
    {
        /// <summary>
        /// The accounts file in AppSettings.ConfigMng.ConfigDir.
        /// </summary>
        public const string DataBaseName = "accounts.json";

        /// <summary>
        /// The extensions (upper case) of the media files the player lists when they are dropped
        /// on it or opened.
        /// </summary>
        public static readonly string[] DropFormats =
        {
            ".MP4", ".M4V", ".MKV", ".AVI", ".MOV", ".WMV", ".FLV", ".WEBM", ".TS", ".M2TS", ".MTS",
            ".MPG", ".MPEG", ".VOB", ".3GP", ".OGV", ".MP3", ".AAC", ".AC3", ".FLAC", ".WAV", ".OGG",
            ".OPUS", ".M4A", ".WMA"
        };
    }
}
