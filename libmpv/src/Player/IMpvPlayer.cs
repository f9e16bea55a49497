/*
 * Declares the player's surface: five events report file and pause state, properties read and
 * write live player settings, and methods issue one-shot actions. Api gives direct access to
 * anything not wrapped here, and Command passes raw command arguments straight through.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using libmpv.Player.API;
using libmpv.Player.API.Interop.Mpv;
using libmpv.Player.AudioDevice;

namespace libmpv.Player
{
    /// <summary>
    /// A media player over mpv. The events are raised on the player's own thread, not on the UI thread.
    /// </summary>
    public interface IMpvPlayer
    {
        event EventHandler MediaLoaded;
        /// <summary>
        /// The file ended: played to its end, stopped, or replaced by the next Load.
        /// </summary>
        event EventHandler MediaFinished;
        /// <summary>
        /// In MpvPlayer this is raised instead of MediaFinished when a file ends with an error, and
        /// the exception's message is mpv's error string.
        /// </summary>
        event EventHandler<MpvErrorEventArgs> MediaError;
        event EventHandler MediaPaused;
        event EventHandler MediaResumed;

        MpvAPI Api { get; }
        bool IsMediaLoaded { get; }
        bool IsPlaying { get; }
        /// <summary>
        /// Read separately from IsPlaying, which follows only the pause property, so both can be
        /// true while the cache fills.
        /// </summary>
        bool IsPausedForCache { get; }
        bool IsRecording { get; }
        bool IsMuted { get; set; }
        bool IsDeinterlace { get; set; }
        string MediaTitle { get; }
        string CurrentUrl { get; }
        double Duration { get; }
        double Position { get; set; }
        double Volume { get; set; }
        double MaxVolume { get; set; }
        long Contrast { get; set; }
        long Brightness { get; set; }
        long Saturation { get; set; }
        long Hue { get; set; }
        double VideoZoom { get; set; }
        string AspectRatio { get; set; }
        string CropVideo { get; set; }
        int SubFontSize { get; set; }
        int SubPos { get; set; }
        double SubDelay { get; set; }
        /// <summary>
        /// Write-only because it issues a relative jump rather than holding a value that could be
        /// read back.
        /// </summary>
        int SubSeek { set; }
        string VideoTrack { get; set; }
        string AudioTrack { get; set; }
        string SubtitleTrack { get; set; }
        /// <summary>
        /// The tracks by TrackType, each as track id to title (or language).
        /// </summary>
        Dictionary<string, Dictionary<string, string>> TrackList { get; }
        string AudioDevice { get; set; }
        string UserAgent { get; set; }
        string HttpProxy { get; set; }
        int NetworkTimeout { get; set; }
        int OsdFontSize { get; set; }
        string OsdColor { get; set; }
        int OsdBorderSize { get; set; }
        string OsdBorderColor { get; set; }
        int Width { get; set; }
        int Height { get; set; }

        List<AudioDeviceItem> AudioDeviceList();
        /// <summary>
        /// Whether the file starts playing is not a parameter; MpvPlayer takes it from its AutoPlay
        /// setting.
        /// </summary>
        void Load(string url, string title, bool replace);
        void Resume();
        void Pause();
        void Stop();
        /// <summary>
        /// Returns a task so the caller does not block on the seek; seconds is the distance and
        /// backward picks the direction.
        /// </summary>
        Task SeekAsync(double seconds, bool backward);
        void AddSubtitle(string file);
        void RemoveSubtitle();
        void ShowText(string text, string duration);
        void HideText();
        void ShowInfo();
        void ShowLogo();
        void HideLogo();
        void LoadConfig(string file);
        void LoadScripts(string directory);
        void Command(params string[] args);
        void FileLocalOptions(string name, string value);
        void ReviewCropAndZoom(double width, double height);
        void TakeSnapshot(string file);
        /// <summary>
        /// Clears the stream-record property, which is the property IsRecording tests, so
        /// IsRecording reads false afterwards.
        /// </summary>
        void StopRecording();
    }
}
