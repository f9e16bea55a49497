namespace belreren
{
    public static class Constants
    {
        /// <summary>
        /// The accounts file in AppSettings.ConfigMng.ConfigDir.
        /// </summary>
        public const string DataBaseName = "accounts.json";
    }
}
