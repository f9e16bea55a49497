namespace libmpv.Player.AudioDevice
{
    /// <summary>
    /// One entry of mpv's audio-device-list: Name is the value the audio-device property takes.
    /// </summary>
    public class AudioDeviceItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
