namespace libmpv.Player.API.Enums
{
    /// <summary>
    /// mpv_event_id: the events the player's event loop handles (mpv has more).
    /// </summary>
    public enum MpvEventId
    {
        None = 0,
        Shutdown = 1,
        EndFile = 7,
        FileLoaded = 8,
        PropertyChange = 22
    }
}
