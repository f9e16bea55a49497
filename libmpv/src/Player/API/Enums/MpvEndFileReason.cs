namespace libmpv.Player.API.Enums
{
    /// <summary>
    /// mpv_end_file_reason: why a file stopped playing.
    /// </summary>
    public enum MpvEndFileReason
    {
        Eof = 0,
        Stop = 2,
        Quit = 3,
        Error = 4,
        Redirect = 5
    }
}
