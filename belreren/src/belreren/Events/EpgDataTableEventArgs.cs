/*
 * Carries one EPG data-table item as read-only event data; the item is stored exactly as passed.
 */
using System;
using belreren.M3U.Xtream.Entities;
namespace belreren.Events
{
    public class EpgDataTableEventArgs : EventArgs
    {
        public EpgDataTableEventArgs(MagEpgDataTableItem magEpgDataTableItem)
        {
            EpgDataTableItem = magEpgDataTableItem;
        }

        public MagEpgDataTableItem EpgDataTableItem { get; private set; }
    }
}
