using System;

namespace libmpv.Player
{
    /// <summary>
    /// A file failed to play; ErrorException carries mpv's reason.
    /// </summary>
    public class MpvErrorEventArgs : EventArgs
    {
        public Exception ErrorException { get; }

        public MpvErrorEventArgs(Exception errorException)
        {
            ErrorException = errorException;
        }
    }
}
