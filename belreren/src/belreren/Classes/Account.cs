namespace belreren.Classes
{
    /// <summary>
    /// A saved account, keyed by Name. Its kind follows from its fields: a Mac is a MAG/Stalker
    /// portal, a Username and Password an Xtream panel, else Address is an M3U file or URL.
    /// </summary>
    public class Account
    {
        public string Name { get; set; }
        public string Logo { get; set; }
        public string Address { get; set; }
        public string Mac { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceID { get; set; }
        public string DeviceID2 { get; set; }
        public string Firmware { get; set; }
        public string StbModel { get; set; }
        public string TimeZone { get; set; }
        public string UserAgent { get; set; }
        public string PlayerUserAgent { get; set; }
        public string Headers { get; set; }
        public string Cookie { get; set; }
        public string HttpProxy { get; set; }
        public string RequestMethod { get; set; }
    }
}
