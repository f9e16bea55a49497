using System;
using System.Runtime.InteropServices;

namespace libmpv.Player.API.Interop.Mpv
{
    /// <summary>
    /// Passes a string to libmpv as a NUL-terminated UTF-8 copy. With the cookie "free-com" the copy
    /// is freed once the call returns; with any other cookie it is left to the callee.
    /// </summary>
    public class MpvStringMarshaler : ICustomMarshaler
    {
        private readonly bool _freeCopy;

        private MpvStringMarshaler(bool freeCopy)
        {
            _freeCopy = freeCopy;
        }

        public static ICustomMarshaler GetInstance(string cookie)
        {
            return new MpvStringMarshaler(cookie == "free-com");
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            return Marshal.StringToCoTaskMemUTF8((string)managedObj);
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            return Marshal.PtrToStringUTF8(pNativeData);
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            if (_freeCopy)
            {
                Marshal.FreeCoTaskMem(pNativeData);
            }
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }
    }
}
