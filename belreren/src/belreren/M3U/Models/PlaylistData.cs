/*
 * Bundles what a playlist load hands back: a message, untyped lists of entries, VOD categories,
 * series categories and favourites, the portal type, account info and an optional classic playlist
 * keyed by string. The constructor sets every property except HideGroupList, which stays null
 * until something assigns it.
 */
using System.Collections;
using System.Collections.Generic;
using libmpv.Collections;
using belreren.M3U.Xtream.Entities;

namespace belreren.M3U.Models
{
    public class PlaylistData
    {
        /// <summary>
        /// classicPlaylist defaults to null, so callers that pass no map leave ClassicPlaylist
        /// null, and readers must check it before use.
        /// </summary>
        public PlaylistData(string msg,
            IList entry,
            IList vodCategories,
            IList seriesCategories,
            IList favoriteEntry,
            PortalType type,
            MagUserInfo accountInfo,
            ISafeDictionary<string, List<M3UEntry>> classicPlaylist = null)
        {
            Msg = msg;
            Entry = entry;
            VodCategories = vodCategories;
            SeriesCategories = seriesCategories;
            FavoriteEntry = favoriteEntry;
            EntryType = type;
            AccountInfo = accountInfo;
            ClassicPlaylist = classicPlaylist;
        }

        public string Msg { get; set; }

        public IList Entry { get; set; }

        public IList VodCategories { get; set; }

        public IList SeriesCategories { get; set; }

        public IList FavoriteEntry { get; set; }

        public List<string> HideGroupList { get; set; }

        public ISafeDictionary<string, List<M3UEntry>> ClassicPlaylist { get; set; }

        public PortalType EntryType { get; set; }

        public MagUserInfo AccountInfo { get; set; }
    }
}
