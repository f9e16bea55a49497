namespace belreren.M3U.Xtream.Entities
{
    /// <summary>
    /// One live channel or film of a panel's stream list; stream_type is the URL's type segment
    /// ("live", "movie") and container_extension the film's file extension.
    /// </summary>
    public class XtreamChannels
    {
        public XtreamChannels()
        {

        }

        public string name { get; set; }

        public string stream_type { get; set; }

        public int stream_id { get; set; }

        public string stream_icon { get; set; }

        public string category_id { get; set; }

        public string container_extension { get; set; }
    }
}
