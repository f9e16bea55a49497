/*
 * Holds one series entry: int num and series_id, string name and cover; the ints default to 0.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class XtreamSeries
    {
        public XtreamSeries()
        {

        }

        public int num { get; set; }

        public string name { get; set; }

        public int series_id { get; set; }

        public string cover { get; set; }
    }
}
