namespace belreren.M3U.Xtream.Entities
{
    /// <summary>
    /// One programme of a channel's short guide, as a set-top-box portal sends it; also the item
    /// the player's guide list shows. Start and stop are unix timestamps.
    /// </summary>
    public class MagEpgItem
    {
        public string name { get; set; }

        public string descr { get; set; }

        public string time { get; set; }

        public string time_to { get; set; }

        public string t_time { get; set; }

        public string t_time_to { get; set; }

        public long start_timestamp { get; set; }

        public long stop_timestamp { get; set; }
    }
}
