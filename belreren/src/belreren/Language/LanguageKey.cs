namespace belreren.Language
{
    /// <summary>
    /// Keys of the texts in the language dictionaries, and UnknownLanguage, a search language code.
    /// </summary>
    public static class LanguageKey
    {
        public const string Searching = "Searching";
        public const string ServerMayBeOffline = "ServerMayBeOffline";
        public const string NoSubtitlesFound = "NoSubtitlesFound";

        /// <summary>
        /// The code of the "All" entry that heads Languages.AllLanguages: it names no language, so
        /// a search with it sends no language filter.
        /// </summary>
        public const string UnknownLanguage = "all";
    }
}
