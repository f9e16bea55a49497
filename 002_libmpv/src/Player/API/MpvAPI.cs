using System.Runtime.InteropServices;
using System;
using libmpv.Player.API.Interop.Mpv;
using libmpv.Player.API.Enums;

namespace libmpv.Player.API
{
    #region Delegates
    /// <summary>
    /// Cdecl matches libmpv's C exports; with the default StdCall the caller and callee would
    /// disagree on who pops arguments. data points to a value laid out per format.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate MpvError MpvSetOption(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] String name, MpvFormat format, IntPtr data);
    /// <summary>
    /// Both strings go through MpvStringMarshaler with cookie "free-com", so native copies are
    /// freed after the call returns.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate MpvError MpvSetOptionString(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] String name, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] string data);
    #endregion
}
