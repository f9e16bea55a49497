/*
 * Maps string keys to lists of XtreamSeriesEpisode in episodes; the dictionary itself is null
 * until set.
 */
using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    public class XtreamSeriesInfo
    {
        public XtreamSeriesInfo()
        {

        }

        public Dictionary<string, List<XtreamSeriesEpisode>> episodes { get; set; }
    }
}
