/*
 * Holds one programme-guide row as text fields for names, times and credits, long start and stop
 * timestamps, and int marks. Timestamp() reads stop_timestamp only and ignores start_timestamp, so
 * anything sorted or matched by it goes by the stop value.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagEpgDataTableItem
    {
        public MagEpgDataTableItem()
        {
        }

        public string actor { get; set; }

        public string category { get; set; }

        public string ch_id { get; set; }

        public string descr { get; set; }

        public string director { get; set; }

        public long duration { get; set; }

        public string id { get; set; }

        public int mark_archive { get; set; }

        public int mark_memo { get; set; }

        public int mark_rec { get; set; }

        public string name { get; set; }

        public int open { get; set; }

        public string real_id { get; set; }

        /// <summary>
        /// duration is a separate field and is never computed here from start_timestamp and
        /// stop_timestamp, so the three can disagree.
        /// </summary>
        public long start_timestamp { get; set; }

        public long stop_timestamp { get; set; }

        public string t_time { get; set; }

        public string t_time_to { get; set; }

        public string time { get; set; }

        public string time_to { get; set; }

        /// <summary>
        /// The programme's end, which a catch-up entry's StopTimeTimestamp names.
        /// </summary>
        public long Timestamp()
        {
            return stop_timestamp;
        }
    }
}
