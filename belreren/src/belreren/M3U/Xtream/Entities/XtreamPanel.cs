/*
 * Gathers user info, server info, categories and the available channels list in one object; each
 * property is null until set, so callers must check each.
 */
using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    public class XtreamPanel
    {
        public XtreamPanel()
        {

        }

        public XtreamUserInfo user_info { get; set; }

        public XtreamServerInfo server_info { get; set; }

        public XtreamCategories categories { get; set; }

        public List<XtreamChannels> available_channels { get; set; }
    }
}
