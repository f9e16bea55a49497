/*
 * Holds a genre's id, title and alias as strings, plus an int censored value that defaults to 0.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagGenre
    {
        public MagGenre()
        {
        }

        public string id { get; set; }

        public string title { get; set; }

        public string alias { get; set; }

        public int censored { get; set; }
    }
}
