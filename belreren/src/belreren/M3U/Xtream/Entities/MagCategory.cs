/*
 * Holds a category's id, title and alias as strings, all null until set.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagCategory
    {
        public MagCategory()
        {
        }

        public string id { get; set; }

        public string title { get; set; }

        public string alias { get; set; }
    }
}
