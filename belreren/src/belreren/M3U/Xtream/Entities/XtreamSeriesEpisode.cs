/*
 * Holds one episode: an int id, a string title and container_extension, and an XtreamEpisodesInfo
 * info that is null until set.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class XtreamSeriesEpisode
    {
        public XtreamSeriesEpisode()
        {
        }

        public int id { get; set; }

        public string title { get; set; }

        public string container_extension { get; set; }

        public XtreamEpisodesInfo info { get; set; }
    }
}
