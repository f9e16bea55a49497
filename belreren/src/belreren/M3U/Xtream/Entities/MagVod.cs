/*
 * Holds one VOD listing, mostly as string fields; is_series is a string, not a bool, while
 * has_files and accessed are ints.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagVod
    {
        public MagVod()
        {
        }

        public string id { get; set; }

        public string name { get; set; }

        public string path { get; set; }

        public string is_series { get; set; }

        public int has_files { get; set; }

        public string description { get; set; }

        public string protocol { get; set; }

        /// <summary>
        /// series is an int array that stays null until assigned.
        /// </summary>
        public int[] series { get; set; }

        public string category_id { get; set; }

        public string screenshot_uri { get; set; }

        public string cmd { get; set; }

        public int accessed { get; set; }
    }
}
