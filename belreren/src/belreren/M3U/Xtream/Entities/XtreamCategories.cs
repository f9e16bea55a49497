/*
 * Holds the live categories as a list of XtreamCategory, null until set.
 */
using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    public class XtreamCategories
    {
        public XtreamCategories()
        {

        }

        public List<XtreamCategory> live { get; set; }
    }
}
