/*
 * Holds one series listing, mostly as string fields, with an int array series and int accessed and
 * has_files.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagSeries
    {
        public MagSeries()
        {
        }

        public string id { get; set; }

        public string name { get; set; }

        public string description { get; set; }

        public string pic { get; set; }

        public string rtsp_url { get; set; }

        public string protocol { get; set; }

        /// <summary>
        /// series stays null until set.
        /// </summary>
        public int[] series { get; set; }

        /// <summary>
        /// category_id is a string here but an int in XtreamCategory, so matching the two needs a
        /// conversion.
        /// </summary>
        public string category_id { get; set; }

        public string genre_id { get; set; }

        public string director { get; set; }

        public string actors { get; set; }

        public int accessed { get; set; }

        public string year { get; set; }

        public string added { get; set; }

        public string screenshot_uri { get; set; }

        public string cmd { get; set; }

        public int has_files { get; set; }
    }
}
