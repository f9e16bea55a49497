using System;
using System.IO;
using libmpv.FastJson;
using libmpv.FastJson.Enums;
using belreren.Logging;

namespace belreren
{
    /// <summary>
    /// The program's settings and state: what one run shares, and ConfigMng, the settings kept
    /// across runs as JSON in ConfigDir.
    /// </summary>
    public class AppSettings
    {
        public static AppSettings Instance { get; } = new AppSettings();

        public static int TotalChannels { get; set; }

        public static string BaseDirectory { get; } = AppContext.BaseDirectory;

        public static MainWindow Main { get; set; }

        public static string AppUserAgent { get; set; } = "belreren/1.0";

        public static LogWriter Log { get; } = new LogWriter(BaseDirectory);

        public string GetWebProxy()
        {
            return ConfigMng.Instance.HttpProxy;
        }

        public class ConfigMng
        {
            private const string FileName = "settings.json";

            public static string ConfigDir { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "belreren");

            public static ConfigMng Instance { get; private set; } = new ConfigMng();

            public static string ParentalControlPin
            {
                get => Instance.Pin;
                set
                {
                    Instance.Pin = value;
                    Save();
                }
            }

            public string Pin { get; set; } = string.Empty;
            public string Language { get; set; } = "en-us";
            public string HttpProxy { get; set; } = string.Empty;
            public string SubtitlesServer { get; set; } = "https://rest.opensubtitles.org/";
            public bool IsLogging { get; set; }
            public bool IsLogo { get; set; } = true;
            public double LogoSize { get; set; } = 40;
            public double Volume { get; set; } = 100;
            public double MaxVolume { get; set; } = 130;
            // The player screen's settings.
            public double Contrast { get; set; }
            public double Brightness { get; set; }
            public double Saturation { get; set; }
            public double Hue { get; set; }
            /// <summary>
            /// 0 off, 1 repeat one, 2 shuffle, 3 repeat all.
            /// </summary>
            public int RepeatMode { get; set; }
            public double PlaylistWidth { get; set; } = 360;
            public bool AutohidePlaylist { get; set; }
            public bool Deinterlace { get; set; }
            public string AudioDevice { get; set; } = string.Empty;
            /// <summary>
            /// The index of the ratio in the player's aspect menu; 0 is the video's own.
            /// </summary>
            public int AspectRatio { get; set; }
            /// <summary>
            /// Seconds.
            /// </summary>
            public int NetworkTimeout { get; set; } = 30;
            public double PlayerFontSize { get; set; } = 14;
            public bool IsDigitalClock { get; set; }
            /// <summary>
            /// 0 top right, 1 bottom right, 2 top left, 3 bottom left.
            /// </summary>
            public int DigitalClockAlignment { get; set; }
            public double DigitalClockFontSize { get; set; } = 40;
            /// <summary>
            /// Where snapshots and recordings go; empty until the first snapshot sets it.
            /// </summary>
            public string SnapshotsLocation { get; set; } = string.Empty;

            /// <summary>
            /// Keeps the defaults when the file is missing or unreadable.
            /// </summary>
            public static void Load()
            {
                try
                {
                    var path = Path.Combine(ConfigDir, FileName);
                    if (File.Exists(path))
                    {
                        using (var stream = File.OpenRead(path))
                        {
                            Instance = JsonConvert.Deserialize<ConfigMng>(stream) ?? new ConfigMng();
                        }
                    }
                }
                catch
                {
                    Instance = new ConfigMng();
                }
            }

            public static void Save()
            {
                try
                {
                    Directory.CreateDirectory(ConfigDir);
                    using (var stream = File.Create(Path.Combine(ConfigDir, FileName)))
                    {
                        JsonConvert.Serialize(stream, Instance, JsonTextFormatting.Indented);
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
