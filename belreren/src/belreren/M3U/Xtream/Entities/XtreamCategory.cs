/*
 * Holds an int category id and an int parent id with a string name; both ids default to 0.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class XtreamCategory
    {
        public XtreamCategory()
        {

        }

        public int category_id { get; set; }

        public string category_name { get; set; }

        public int parent_id { get; set; }
    }
}
