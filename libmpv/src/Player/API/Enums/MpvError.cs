/*
 * Names the status codes libmpv returns: zero for success and negative values for errors.
 */
namespace libmpv.Player.API.Enums
{
    /// <summary>
    /// mpv_error: the codes libmpv's functions return; 0 is success, every error is negative.
    /// </summary>
    public enum MpvError
    {
        /// <summary>
        /// The values must stay equal to libmpv's, since MpvEvent reads native memory straight into
        /// this enum.
        /// </summary>
        Success = 0,
        EventQueueFull = -1,
        NoMem = -2,
        Uninitialized = -3,
        InvalidParameter = -4,
        OptionNotFound = -5,
        OptionFormat = -6,
        OptionError = -7,
        PropertyNotFound = -8,
        PropertyFormat = -9,
        PropertyUnavailable = -10,
        PropertyError = -11,
        Command = -12,
        LoadingFailed = -13,
        AoInitFailed = -14,
        VoInitFailed = -15,
        NothingToPlay = -16,
        UnknownFormat = -17,
        Unsupported = -18,
        NotImplemented = -19,
        Generic = -20
    }
}
