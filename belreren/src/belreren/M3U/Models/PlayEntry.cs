/*
 * Holds a stream link together with its EPG items, and finds the first of those items, in list
 * order, that satisfies a predicate supplied by the caller.
 */
using System;
using System.Collections.Generic;
using belreren.M3U.Xtream.Entities;

namespace belreren.M3U.Models
{
    /// <summary>
    ///  Current Play Entry
    /// </summary>
    public class PlayEntry
    {
        public string Link { get; }

        public IList<MagEpgItem> Epg { get; }

        public PlayEntry(string link, IList<MagEpgItem> epg)
        {
            Link = link;
            Epg = epg;
        }
        /// <summary>
        /// Returns null when Epg or the predicate is null, when nothing matches, or when the
        /// predicate or list access throws first: the exception is swallowed, and epgItem is set
        /// only after a match.
        /// </summary>
        public MagEpgItem EpgFirstOrDefault(Func<MagEpgItem,bool> predicate)
        {
            if (Epg == null || predicate == null)
            {
                return null;
            }
            MagEpgItem epgItem = null;
            try
            {
                for (var i = 0; i < Epg.Count; i++)
                {
                    var item = Epg[i];
                    if (!predicate(item))
                    {
                        continue;
                    }
                    epgItem = item;
                    break;
                }
            }
            catch { }

            return epgItem;
        }
    }
}
