namespace libmpv.Player
{
    /// <summary>
    /// mpv's keep-open option: whether the player stays on the last frame at the end of a file.
    /// </summary>
    public enum KeepOpen
    {
        No,
        Yes,
        Always
    }
}
