using System;
using System.Runtime.InteropServices;
using libmpv.Player.API.Enums;

namespace libmpv.Player.API.Interop.Mpv
{
    /// <summary>
    /// mpv_event, as mpv_wait_event returns it; Data points to the struct the event id names.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MpvEvent
    {
        public MpvEventId EventId;
        public MpvError Error;
        public ulong ReplyUserdata;
        public IntPtr Data;
    }

    /// <summary>
    /// mpv_event_property: Data points to the new value laid out per Format (None when unavailable).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MpvEventProperty
    {
        public IntPtr Name;
        public MpvFormat Format;
        public IntPtr Data;
    }

    /// <summary>
    /// The leading fields of mpv_event_end_file; Error is set when Reason is Error.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MpvEventEndFile
    {
        public MpvEndFileReason Reason;
        public MpvError Error;
    }
}
