namespace belreren.M3U.Xtream.Entities
{
    /// <summary>
    /// One programme of epg_listings; title and description come base64-encoded, start and end
    /// as date text, the timestamps as unix seconds.
    /// </summary>
    public class XtreamEpgItems
    {
        public XtreamEpgItems()
        {

        }

        public string title { get; set; }

        public string description { get; set; }

        public string start { get; set; }

        public string end { get; set; }

        public string stop { get; set; }

        public long start_timestamp { get; set; }

        public long stop_timestamp { get; set; }
    }
}
