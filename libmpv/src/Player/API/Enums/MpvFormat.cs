namespace libmpv.Player.API.Enums
{
    /// <summary>
    /// mpv_format: how a value passed to or from libmpv is laid out.
    /// </summary>
    public enum MpvFormat
    {
        None = 0,
        String = 1,
        OsdString = 2,
        Flag = 3,
        Int64 = 4,
        Double = 5,
        Node = 6,
        NodeArray = 7,
        NodeMap = 8,
        ByteArray = 9
    }
}
