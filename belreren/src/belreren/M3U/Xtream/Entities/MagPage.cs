using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    /// <summary>
    /// One page of a set-top-box portal list (channels, films, series, a day's guide): the items
    /// of the page and the totals that tell how many pages there are.
    /// </summary>
    public class MagPage<T>
    {
        public int total_items { get; set; }

        public int max_page_items { get; set; }

        public List<T> data { get; set; }
    }
}
