namespace belreren.M3U.Xtream.Entities
{
    /// <summary>
    /// Channel from a set-top-box portal; also the record a favourite is saved as.
    /// </summary>
    public class MagChannel
    {
        public string id { get; set; }

        public string name { get; set; }

        public string cmd { get; set; }

        public string logo { get; set; }

        public string tv_genre_id { get; set; }

        public int use_http_tmp_link { get; set; }
    }
}
