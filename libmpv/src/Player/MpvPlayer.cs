/*
 * Wraps one mpv handle as an IMpvPlayer. The constructor sets an option, initializes the handle
 * and observes pause and eof-reached, then starts a background thread that blocks on WaitEvent.
 * That thread turns file-loaded, end-file and property-change events into the player's events, and
 * hands the loaded and paused state to callers through two volatile fields. Most properties are a
 * plain string read or write of an mpv property, converted with invariant culture by the private
 * helpers at the end. Dispose sends quit, waits for the thread to see Shutdown, and only then
 * destroys the handle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using libmpv.Player.API;
using libmpv.Player.API.Enums;
using libmpv.Player.API.Interop.Mpv;
using libmpv.Player.AudioDevice;

namespace libmpv.Player
{
    /// <summary>
    /// The player over one mpv handle. Its properties are mpv's properties of the same meaning; a
    /// thread waits on mpv's events and raises the player's events from them.
    /// </summary>
    public class MpvPlayer : IMpvPlayer, IDisposable
    {
        /// <summary>
        /// Reply ids given to ObserveProperty; OnPropertyChange compares ReplyUserdata against them
        /// to tell which observed property changed, so the two values must differ.
        /// </summary>
        private const ulong PauseId = 1;
        private const ulong EofReachedId = 2;

        /// <summary>
        /// Kept so Dispose can Join the thread before destroying the handle it is waiting on.
        /// </summary>
        private readonly Thread _eventLoop;
        /// <summary>
        /// Written only by the event thread and read from any thread; volatile lets each read see
        /// the latest write without a lock.
        /// </summary>
        private volatile bool _isMediaLoaded;
        /// <summary>
        /// Mirrors pause as last reported by the observer, not as Pause or Resume last asked, so it
        /// lags until the change event arrives.
        /// </summary>
        private volatile bool _isPaused;
        /// <summary>
        /// Cached so the Volume setter can clamp without asking mpv. It starts at 130 until
        /// MaxVolume is set, and setting MaxVolume also writes volume-max.
        /// </summary>
        private double _maxVolume = 130;
        private KeepOpen _keepOpen;

        public event EventHandler MediaLoaded;
        public event EventHandler MediaFinished;
        public event EventHandler<MpvErrorEventArgs> MediaError;
        public event EventHandler MediaPaused;
        public event EventHandler MediaResumed;

        public MpvPlayer()
        {
            Api = new MpvAPI();
            // The on-screen controller draws mpv's idle logo (ShowLogo); libmpv leaves it off.
            Api.SetOptionString("osc", "yes");
            // Comes after SetOptionString because libmpv accepts some options only before
            // initialization; the observers are registered after it.
            Api.Initialize();
            // Flag format makes mpv deliver the value as an int, which OnPropertyChange reads;
            // PauseId routes it there.
            Api.ObserveProperty(PauseId, "pause", MpvFormat.Flag);
            // With keep-open the end of a file pauses it instead of ending it; eof-reached tells.
            Api.ObserveProperty(EofReachedId, "eof-reached", MpvFormat.Flag);
            // A background thread, so a player that is never disposed does not keep the process
            // alive.
            _eventLoop = new Thread(RunEventLoop) { IsBackground = true, Name = "mpv events" };
            _eventLoop.Start();
        }

        public MpvAPI Api { get; }

        /// <summary>
        /// Load starts playing at once when set, else it loads paused.
        /// </summary>
        public bool AutoPlay { get; set; }

        public KeepOpen KeepOpen
        {
            get { return _keepOpen; }
            set
            {
                _keepOpen = value;
                // mpv takes lower-case names, so KeepOpen.Always is sent as "always".
                Api.SetPropertyString("keep-open", value.ToString().ToLowerInvariant());
            }
        }

        public bool IsMediaLoaded => _isMediaLoaded;
        /// <summary>
        /// True only when a file is loaded and the last reported pause is off, so a file loaded
        /// with AutoPlay false reads false.
        /// </summary>
        public bool IsPlaying => _isMediaLoaded && !_isPaused;
        public bool IsPausedForCache => GetFlag("paused-for-cache");
        /// <summary>
        /// stream-record holds the target file while recording and is empty otherwise.
        /// </summary>
        public bool IsRecording => !string.IsNullOrEmpty(Api.GetPropertyString("stream-record"));
        public bool IsMuted { get => GetFlag("mute"); set => SetFlag("mute", value); }
        public bool IsDeinterlace { get => GetFlag("deinterlace"); set => SetFlag("deinterlace", value); }
        public string MediaTitle => Api.GetPropertyString("media-title");
        public string CurrentUrl => Api.GetPropertyString("path");
        public double Duration => GetDouble("duration");
        public double Position { get => GetDouble("time-pos"); set => Set("time-pos", value); }

        /// <summary>
        /// Kept between 0 and MaxVolume.
        /// </summary>
        public double Volume
        {
            get => GetDouble("volume");
            // Example with MaxVolume 130: setting 150 sends 130, and setting -5 sends 0.
            set => Set("volume", Math.Max(0, Math.Min(value, _maxVolume)));
        }

        public double MaxVolume
        {
            get { return _maxVolume; }
            set
            {
                _maxVolume = value;
                Set("volume-max", value);
            }
        }

        /// <summary>
        /// GetDouble parses mpv's text, and the cast drops any fraction toward zero, so "-12.5"
        /// reads as -12. Unparsable text reads as 0.
        /// </summary>
        public long Contrast { get => (long)GetDouble("contrast"); set => Set("contrast", value); }
        public long Brightness { get => (long)GetDouble("brightness"); set => Set("brightness", value); }
        public long Saturation { get => (long)GetDouble("saturation"); set => Set("saturation", value); }
        public long Hue { get => (long)GetDouble("hue"); set => Set("hue", value); }
        public double VideoZoom { get => GetDouble("video-zoom"); set => Set("video-zoom", value); }
        public string AspectRatio { get => Api.GetPropertyString("video-aspect-override"); set => Api.SetPropertyString("video-aspect-override", value); }
        public string CropVideo { get => Api.GetPropertyString("video-crop"); set => Api.SetPropertyString("video-crop", value); }
        public int SubFontSize { get => (int)GetDouble("sub-font-size"); set => Set("sub-font-size", value); }
        public int SubPos { get => (int)GetDouble("sub-pos"); set => Set("sub-pos", value); }
        public double SubDelay { get => GetDouble("sub-delay"); set => Set("sub-delay", value); }

        /// <summary>
        /// Jumps that many subtitle lines forward (negative: back).
        /// </summary>
        public int SubSeek { set => Api.Command("sub-seek", value.ToString(CultureInfo.InvariantCulture)); }

        /// <summary>
        /// Track ids are strings, so mpv's "no" or "auto" can be set as well as a number.
        /// </summary>
        public string VideoTrack { get => Api.GetPropertyString("vid"); set => Api.SetPropertyString("vid", value); }
        public string AudioTrack { get => Api.GetPropertyString("aid"); set => Api.SetPropertyString("aid", value); }
        public string SubtitleTrack { get => Api.GetPropertyString("sid"); set => Api.SetPropertyString("sid", value); }

        public Dictionary<string, Dictionary<string, string>> TrackList
        {
            get
            {
                var trackList = new Dictionary<string, Dictionary<string, string>>();
                foreach (JsonNode track in GetList("track-list"))
                {
                    // Tracks are grouped by mpv's type string (video, audio, sub), and each inner
                    // map is created the first time its type is seen.
                    string type = (string)track["type"];
                    if (!trackList.TryGetValue(type, out Dictionary<string, string> tracks))
                    {
                        tracks = new Dictionary<string, string>();
                        trackList.Add(type, tracks);
                    }
                    // The label falls back from title to language to empty. Example: id 2 with no
                    // title and lang "eng" maps "2" to "eng". A repeated id within a type
                    // overwrites the earlier entry.
                    tracks[track["id"].ToString()] = (string)track["title"] ?? (string)track["lang"] ?? string.Empty;
                }
                return trackList;
            }
        }

        public string AudioDevice { get => Api.GetPropertyString("audio-device"); set => Api.SetPropertyString("audio-device", value); }
        public string UserAgent { get => Api.GetPropertyString("user-agent"); set => Api.SetPropertyString("user-agent", value); }
        public string HttpProxy { get => Api.GetPropertyString("http-proxy"); set => Api.SetPropertyString("http-proxy", value); }
        public int NetworkTimeout { get => (int)GetDouble("network-timeout"); set => Set("network-timeout", value); }
        public int OsdFontSize { get => (int)GetDouble("osd-font-size"); set => Set("osd-font-size", value); }
        public string OsdColor { get => Api.GetPropertyString("osd-color"); set => Api.SetPropertyString("osd-color", value); }
        public int OsdBorderSize { get => (int)GetDouble("osd-border-size"); set => Set("osd-border-size", value); }
        public string OsdBorderColor { get => Api.GetPropertyString("osd-border-color"); set => Api.SetPropertyString("osd-border-color", value); }

        /// <summary>
        /// The size of the video area, as the page last reported it.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }

        public List<AudioDeviceItem> AudioDeviceList()
        {
            var devices = new List<AudioDeviceItem>();
            foreach (JsonNode device in GetList("audio-device-list"))
            {
                // A missing field gives null rather than throwing, because the string cast of a
                // null JsonNode is null.
                devices.Add(new AudioDeviceItem { Name = (string)device["name"], Description = (string)device["description"] });
            }
            return devices;
        }

        /// <summary>
        /// Plays url under title (an empty title leaves mpv's own); replace drops the current file,
        /// else url is queued after it.
        /// </summary>
        public void Load(string url, string title, bool replace)
        {
            // Set before loadfile so the title applies to this file; it stays in force for later
            // files until it is set again.
            Api.SetPropertyString("force-media-title", title);
            // Set before loadfile so the new file starts in the wanted state. With AutoPlay false,
            // the file loads and stays paused.
            SetFlag("pause", !AutoPlay);
            // append-play queues the file and starts it if nothing is playing.
            Api.Command("loadfile", url, replace ? "replace" : "append-play");
        }

        public void Resume()
        {
            SetFlag("pause", false);
        }

        public void Pause()
        {
            SetFlag("pause", true);
        }

        public void Stop()
        {
            Api.Command("stop");
        }

        public Task SeekAsync(double seconds, bool backward)
        {
            // Invariant culture keeps a decimal point: 2.5 seconds backward becomes "-2.5", never
            // "-2,5".
            string offset = (backward ? -seconds : seconds).ToString(CultureInfo.InvariantCulture);
            // Runs the blocking command on a pool thread; the task completes when the command
            // returns.
            return Task.Run(() => Api.Command("seek", offset, "relative"));
        }

        public void AddSubtitle(string file)
        {
            Api.Command("sub-add", file);
        }

        /// <summary>
        /// Removes the selected subtitle file.
        /// </summary>
        public void RemoveSubtitle()
        {
            Api.Command("sub-remove");
        }

        /// <summary>
        /// Shows text on the video for duration milliseconds (empty: mpv's osd-duration); an empty
        /// text clears what is shown.
        /// </summary>
        public void ShowText(string text, string duration)
        {
            if (string.IsNullOrEmpty(duration))
            {
                Api.Command("show-text", text);
            }
            else
            {
                Api.Command("show-text", text, duration);
            }
        }

        public void HideText()
        {
            // Showing empty text for 1 ms replaces the current message, so it vanishes at once.
            Api.Command("show-text", string.Empty, "1");
        }

        /// <summary>
        /// Shows the title and the video and audio formats for a little longer than a second, so a
        /// one-second timer keeps them up.
        /// </summary>
        public void ShowInfo()
        {
            // ${?prop:...} expands only when the property is available, so an audio-only file gets
            // no video line and a silent one no audio line.
            Api.Command("show-text", "${media-title}\n${?video-codec:${video-codec} ${width}x${height}\n}${?audio-codec-name:${audio-codec-name} ${audio-params/samplerate} Hz}", "1500");
        }

        public void ShowLogo()
        {
            // Depends on the osc script, which the constructor enables with the osc option.
            Api.Command("script-message", "osc-idlescreen", "yes");
        }

        public void HideLogo()
        {
            Api.Command("script-message", "osc-idlescreen", "no");
        }

        /// <summary>
        /// Applies the options of an mpv.conf (mpv's include option parses it); a missing file
        /// changes nothing.
        /// </summary>
        public void LoadConfig(string file)
        {
            Api.SetPropertyString("include", file);
        }

        /// <summary>
        /// Loads every file in directory as an mpv script (Lua or JavaScript).
        /// </summary>
        public void LoadScripts(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }
            // Only the top level of the directory is read, and every file there is passed to
            // load-script whatever its extension.
            foreach (string file in Directory.GetFiles(directory))
            {
                Api.Command("load-script", file);
            }
        }

        public void Command(params string[] args)
        {
            Api.Command(args);
        }

        /// <summary>
        /// Sets an option for the current file only.
        /// </summary>
        public void FileLocalOptions(string name, string value)
        {
            // Example: name "sub-delay" writes file-local-options/sub-delay, which mpv resets when
            // the next file starts.
            Api.SetPropertyString("file-local-options/" + name, value);
        }

        /// <summary>
        /// mpv fits crop and zoom to its window by itself; only the new size is kept.
        /// </summary>
        public void ReviewCropAndZoom(double width, double height)
        {
            Width = (int)width;
            Height = (int)height;
        }

        public void TakeSnapshot(string file)
        {
            Api.Command("screenshot-to-file", file);
        }

        public void StopRecording()
        {
            Api.SetPropertyString("stream-record", string.Empty);
        }

        /// <summary>
        /// Shuts mpv down and frees its handle once the event thread has ended.
        /// </summary>
        public void Dispose()
        {
            // quit makes mpv post Shutdown, which ends RunEventLoop. Join then waits for that, so
            // the handle is not destroyed while WaitEvent still uses it.
            Api.Command("quit");
            _eventLoop.Join();
            Api.TerminateDestroy();
        }

        private void RunEventLoop()
        {
            while (true)
            {
                // A timeout of -1 blocks until an event arrives; ids not handled below fall
                // through the switch and are ignored.
                MpvEvent mpvEvent = Api.WaitEvent(-1);
                switch (mpvEvent.EventId)
                {
                    case MpvEventId.Shutdown:
                        // Returning ends the thread, which lets Join in Dispose complete.
                        return;
                    case MpvEventId.FileLoaded:
                        _isMediaLoaded = true;
                        MediaLoaded?.Invoke(this, EventArgs.Empty);
                        break;
                    case MpvEventId.EndFile:
                        _isMediaLoaded = false;
                        // For EndFile, Data points to mpv_event_end_file, and only its leading
                        // Reason and Error are read.
                        MpvEventEndFile endFile = Marshal.PtrToStructure<MpvEventEndFile>(mpvEvent.Data);
                        // An error end raises only MediaError; eof, stop, quit and redirect all
                        // raise MediaFinished.
                        if (endFile.Reason == MpvEndFileReason.Error)
                        {
                            MediaError?.Invoke(this, new MpvErrorEventArgs(new Exception(Api.ErrorString(endFile.Error))));
                        }
                        else
                        {
                            MediaFinished?.Invoke(this, EventArgs.Empty);
                        }
                        break;
                    case MpvEventId.PropertyChange:
                        // The data is copied out before the next WaitEvent call, because mpv
                        // reuses the event memory after that call.
                        OnPropertyChange(mpvEvent.ReplyUserdata, Marshal.PtrToStructure<MpvEventProperty>(mpvEvent.Data));
                        break;
                }
            }
        }

        private void OnPropertyChange(ulong id, MpvEventProperty property)
        {
            // Both observed properties are flags; any other format, including None when the value
            // is unavailable, is ignored.
            if (property.Format != MpvFormat.Flag)
            {
                return;
            }
            // mpv delivers a flag as a C int, 0 or 1.
            bool value = Marshal.ReadInt32(property.Data) != 0;
            // Comparing with the cached value means a repeated report raises nothing; only a real
            // change updates _isPaused and raises one event.
            if (id == PauseId && value != _isPaused)
            {
                _isPaused = value;
                (value ? MediaPaused : MediaResumed)?.Invoke(this, EventArgs.Empty);
            }
            else if (id == EofReachedId && value)
            {
                // Raised only when eof-reached turns true; a seek back that clears it raises
                // nothing.
                MediaFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        private IEnumerable<JsonNode> GetList(string name)
        {
            string json = Api.GetPropertyString(name);
            // A null string, when the property is unavailable, gives an empty sequence, so callers
            // simply loop zero times.
            return json == null ? Array.Empty<JsonNode>() : JsonNode.Parse(json).AsArray();
        }

        private double GetDouble(string name)
        {
            // Anything that fails to parse, null included, reads as 0, so Duration is 0 when no
            // file is loaded.
            return double.TryParse(Api.GetPropertyString(name), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
        }

        private bool GetFlag(string name)
        {
            // mpv writes flags as "yes" or "no"; null reads as false.
            return Api.GetPropertyString(name) == "yes";
        }

        private void Set(string name, IFormattable value)
        {
            // Formats with invariant culture, so 1.5 is sent as "1.5" and the int 100 as "100".
            Api.SetPropertyString(name, value.ToString(null, CultureInfo.InvariantCulture));
        }

        private void SetFlag(string name, bool value)
        {
            Api.SetPropertyString(name, value ? "yes" : "no");
        }
    }
}
