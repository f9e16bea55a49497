/*
 * Wraps guide listings in epg_listings, a list of XtreamEpgItems, null until set.
 */
using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    public class XtreamEpgListings
    {
        public XtreamEpgListings()
        {

        }

        public List<XtreamEpgItems> epg_listings { get; set; }
    }
}
