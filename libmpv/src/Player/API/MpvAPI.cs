/*
 * Loads the native mpv library once per process, turns each C entry point it needs into a managed
 * delegate, and wraps one mpv handle per instance. All instances share the static delegates, and
 * each method passes its own Handle to them and returns mpv's error code unchanged. Native strings
 * returned by mpv are copied into managed strings, and strings passed in are allocated and
 * released around each call. A handle is used in this order: construct, set options, Initialize,
 * then properties, commands and events, and TerminateDestroy last.
 */
using System.Runtime.InteropServices;
using System;
using libmpv.Player.API.Interop.Mpv;
using libmpv.Player.API.Enums;

namespace libmpv.Player.API
{
    #region Delegates
    /// <summary>
    /// Every delegate uses Cdecl, the C calling convention, to match mpv's exported functions.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate MpvError MpvSetOption(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] String name, MpvFormat format, IntPtr data);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate MpvError MpvSetOptionString(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] String name, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] string data);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr MpvCreate();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate MpvError MpvInitialize(IntPtr handle);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MpvTerminateDestroy(IntPtr handle);
    /// <summary>
    /// args is a NULL-terminated array of UTF-8 strings: the command name, then its arguments.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate MpvError MpvCommand(IntPtr handle, IntPtr[] args);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate MpvError MpvSetPropertyString(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] string name, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] string data);
    /// <summary>
    /// The returned string belongs to mpv and is released with MpvFree; IntPtr.Zero when the property has no value.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr MpvGetPropertyString(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] string name);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MpvFree(IntPtr data);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr MpvWaitEvent(IntPtr handle, double timeout);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate MpvError MpvObserveProperty(IntPtr handle, ulong replyUserdata, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "libmpv.Player.API.Interop.Mpv.MpvStringMarshaler", MarshalCookie = "free-com")] string name, MpvFormat format);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr MpvErrorString(MpvError error);
    #endregion

    /// <summary>
    /// One mpv handle, with the delegates above bound to the native mpv library: on Windows libmpv-2.dll
    /// (or mpv-2.dll) beside the program, elsewhere libmpv.so.2.
    /// </summary>
    public class MpvAPI
    {
        /// <summary>
        /// Static readonly initializers run in textual order, so this must stay above every Bind
        /// call, which reads _library. If loading fails here, the exception surfaces as a
        /// TypeInitializationException on first use of MpvAPI.
        /// </summary>
        private static readonly IntPtr _library = LoadLibrary();
        /// <summary>
        /// Each Bind looks up the export by its C name; a name absent from the loaded library makes
        /// GetExport throw during type initialization.
        /// </summary>
        private static readonly MpvCreate _create = Bind<MpvCreate>("mpv_create");
        private static readonly MpvInitialize _initialize = Bind<MpvInitialize>("mpv_initialize");
        private static readonly MpvTerminateDestroy _terminateDestroy = Bind<MpvTerminateDestroy>("mpv_terminate_destroy");
        private static readonly MpvSetOptionString _setOptionString = Bind<MpvSetOptionString>("mpv_set_option_string");
        private static readonly MpvCommand _command = Bind<MpvCommand>("mpv_command");
        private static readonly MpvSetPropertyString _setPropertyString = Bind<MpvSetPropertyString>("mpv_set_property_string");
        private static readonly MpvGetPropertyString _getPropertyString = Bind<MpvGetPropertyString>("mpv_get_property_string");
        private static readonly MpvFree _free = Bind<MpvFree>("mpv_free");
        private static readonly MpvWaitEvent _waitEvent = Bind<MpvWaitEvent>("mpv_wait_event");
        private static readonly MpvObserveProperty _observeProperty = Bind<MpvObserveProperty>("mpv_observe_property");
        private static readonly MpvErrorString _errorString = Bind<MpvErrorString>("mpv_error_string");

        /// <summary>
        /// Set once in the constructor and never changed, so it still holds the freed pointer after
        /// TerminateDestroy.
        /// </summary>
        public IntPtr Handle { get; }

        public MpvAPI()
        {
            Handle = _create();
            // A zero handle is rejected, so every constructed instance starts with a live handle.
            if (Handle == IntPtr.Zero)
            {
                throw new InvalidOperationException("mpv_create failed");
            }
        }

        private static IntPtr LoadLibrary()
        {
            // Candidates are tried in array order and the first that loads wins; on Windows
            // libmpv-2.dll is preferred over mpv-2.dll.
            string[] names = OperatingSystem.IsWindows() ? new[] { "libmpv-2.dll", "mpv-2.dll" } : new[] { "libmpv.so.2" };
            foreach (string name in names)
            {
                // Passing the assembly and a null search path lets the runtime apply its default
                // search rules relative to this assembly.
                if (NativeLibrary.TryLoad(name, typeof(MpvAPI).Assembly, null, out IntPtr library))
                {
                    return library;
                }
            }
            // Reached only when every candidate failed; the message lists all names tried, e.g.
            // "libmpv-2.dll, mpv-2.dll".
            throw new DllNotFoundException("mpv library not found: " + string.Join(", ", names));
        }

        private static T Bind<T>(string name) where T : Delegate
        {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(_library, name));
        }

        /// <summary>
        /// Sets an option before Initialize.
        /// </summary>
        public MpvError SetOptionString(string name, string value)
        {
            return _setOptionString(Handle, name, value);
        }

        public MpvError Initialize()
        {
            return _initialize(Handle);
        }

        public MpvError SetPropertyString(string name, string value)
        {
            return _setPropertyString(Handle, name, value);
        }

        /// <summary>
        /// The property as text (JSON for lists and maps); null when it has no value.
        /// </summary>
        public string GetPropertyString(string name)
        {
            // A zero pointer means mpv had no value, which is why null is returned rather than an
            // empty string.
            IntPtr value = _getPropertyString(Handle, name);
            if (value == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                // The text is copied into a managed string before the native buffer is released,
                // so the returned string does not depend on mpv memory.
                return Marshal.PtrToStringUTF8(value);
            }
            finally
            {
                // Runs even if decoding throws, so mpv's buffer is always returned to it through
                // mpv_free.
                _free(value);
            }
        }

        public MpvError Command(params string[] args)
        {
            // One extra slot is never written and stays IntPtr.Zero, which is the terminator mpv
            // expects; Command("loadfile", "a.mkv") builds {ptrA, ptrB, 0}.
            IntPtr[] native = new IntPtr[args.Length + 1];
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // If an allocation throws partway through, the slots not yet filled are still
                    // zero.
                    native[i] = Marshal.StringToCoTaskMemUTF8(args[i]);
                }
                return _command(Handle, native);
            }
            finally
            {
                // Freeing the zero slots, the terminator included, does nothing, so the loop can
                // release the whole array without tracking how many strings were allocated.
                foreach (IntPtr arg in native)
                {
                    Marshal.FreeCoTaskMem(arg);
                }
            }
        }

        /// <summary>
        /// Property changes arrive as PropertyChange events carrying replyUserdata.
        /// </summary>
        public MpvError ObserveProperty(ulong replyUserdata, string name, MpvFormat format)
        {
            // The replyUserdata value lets the caller tell apart events coming from several
            // observed properties.
            return _observeProperty(Handle, replyUserdata, name, format);
        }

        /// <summary>
        /// Blocks up to timeout seconds (negative: without limit). The event stays valid until the next call.
        /// </summary>
        public MpvEvent WaitEvent(double timeout)
        {
            // The returned pointer is copied into a managed MpvEvent by value, but any pointers
            // inside it still point to mpv memory.
            return Marshal.PtrToStructure<MpvEvent>(_waitEvent(Handle, timeout));
        }

        public string ErrorString(MpvError error)
        {
            // The pointer comes from mpv and is decoded as UTF-8; it is not passed to mpv_free
            // here.
            return Marshal.PtrToStringUTF8(_errorString(error));
        }

        /// <summary>
        /// Frees the handle; no call may follow, nor run at the same time (WaitEvent included).
        /// </summary>
        public void TerminateDestroy()
        {
            // After this returns, Handle is a dangling value, and any further call on this
            // instance passes it to mpv again.
            _terminateDestroy(Handle);
        }
    }
}
