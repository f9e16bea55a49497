/*
 * Holds an episode's plot text and its movie_image string, both null until set.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class XtreamEpisodesInfo
    {
        public XtreamEpisodesInfo()
        {

        }

        public string plot { get; set; }

        public string movie_image { get; set; }
    }
}
