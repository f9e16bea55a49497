/*
 * Drives MpvPlayer headless against a generated WAV tone, checking that loading, pausing, seeking,
 * resuming, reaching the end and stopping each raise the matching event and leave the expected
 * state. xUnit builds a fresh instance for every test. The constructor writes an mpv.conf with
 * null audio and video outputs into a temp folder, wires every player event to a wait handle, and
 * loads that config before any test calls Load. Tests block on those handles with the shared 10 s
 * Timeout, and WaitUntil polls properties that have no event. Dispose frees the player and then
 * deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using libmpv.Player;
using Xunit;

namespace belreren.Tests
{
    /// <summary>
    /// The player over the native mpv library (Debian's libmpv2), set up as LocalPlayer sets it,
    /// headless: mpv.conf sets no audio and no video output. The media is a 2 s tone the test writes.
    /// </summary>
    public class MpvPlayerTests : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private readonly string _folder = Directory.CreateTempSubdirectory("mpv").FullName;
        private readonly MpvPlayer _player;
        private readonly ManualResetEventSlim _loaded = new();
        /// <summary>
        /// A counting semaphore rather than an event, because MediaFinished fires twice in one test
        /// (natural end, then Stop) and each Wait must consume exactly one of those releases.
        /// </summary>
        private readonly SemaphoreSlim _finished = new(0);
        private readonly ManualResetEventSlim _paused = new();
        private readonly ManualResetEventSlim _resumed = new();
        private readonly ManualResetEventSlim _failed = new();
        /// <summary>
        /// Written on the event's thread just before _failed is set, so a test reads it only after
        /// _failed.Wait succeeds.
        /// </summary>
        private MpvErrorEventArgs _error;

        public MpvPlayerTests()
        {
            string config = Path.Combine(_folder, "mpv.conf");
            File.WriteAllText(config, "ao=null\nvo=null\n");
            _player = new MpvPlayer { AutoPlay = true, KeepOpen = KeepOpen.Yes, MaxVolume = 120 };
            _player.MediaLoaded += (o, e) => _loaded.Set();
            _player.MediaFinished += (o, e) => _finished.Release();
            _player.MediaPaused += (o, e) => _paused.Set();
            _player.MediaResumed += (o, e) => _resumed.Set();
            _player.MediaError += (o, e) => { _error = e; _failed.Set(); };
            _player.LoadConfig(config);
        }

        public void Dispose()
        {
            _player.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Load_RaisesLoaded_WithDurationAndAudioTrack()
        {
            _player.Load(WriteTone(), "Tone", true);

            Assert.True(_loaded.Wait(Timeout));
            Assert.True(_player.IsMediaLoaded);
            // Precision 1 compares after rounding to one decimal, so a reported 1.98 or 2.02 s
            // still matches the 2 s tone from WriteTone.
            Assert.Equal(2.0, _player.Duration, 1);
            Assert.Equal("Tone", _player.MediaTitle);
            // The mono tone has a single audio stream, which the player is expected to list under
            // the key "1".
            Assert.Contains("1", _player.TrackList[TrackType.Audio].Keys);
        }

        [Fact]
        public async Task PauseSeekResumeEndStop_RaiseThePageEvents()
        {
            _player.Load(WriteTone(), string.Empty, true);
            Assert.True(_loaded.Wait(Timeout));

            _player.Pause();
            Assert.True(_paused.Wait(Timeout));
            Assert.False(_player.IsPlaying);
            // The position is read while paused, so any later increase comes from the seek and not
            // from playback.
            double before = _player.Position;
            await _player.SeekAsync(1.0, false);
            // A relative seek lands near its target, not on it.
            Assert.True(WaitUntil(() => _player.Position >= before + 0.5));

            _player.Resume();
            Assert.True(_resumed.Wait(Timeout));
            Assert.True(_player.IsPlaying);
            // With keep-open the end of the tone keeps it loaded; Stop then unloads it.
            Assert.True(_finished.Wait(Timeout));
            Assert.True(_player.IsMediaLoaded);

            _player.Stop();
            // This is the second release of _finished, raised by Stop rather than by the end of
            // the media.
            Assert.True(_finished.Wait(Timeout));
            Assert.False(_player.IsMediaLoaded);
        }

        [Fact]
        public void MissingFile_RaisesError()
        {
            // Nothing writes this file, so loading must fail and raise MediaError instead of
            // MediaLoaded.
            _player.Load(Path.Combine(_folder, "missing.wav"), string.Empty, true);

            Assert.True(_failed.Wait(Timeout));
            Assert.NotNull(_error.ErrorException);
            Assert.False(_loaded.IsSet);
        }

        /// <summary>
        /// Checks the condition every 20 ms and returns false once Timeout has passed, so a stuck
        /// condition fails the assertion instead of hanging the test.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > Timeout)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// 2 s of a 440 Hz tone: 8 kHz, mono, 16-bit PCM.
        /// </summary>
        private string WriteTone()
        {
            const int rate = 8000;
            string file = Path.Combine(_folder, "tone.wav");
            using var writer = new BinaryWriter(File.Create(file));
            writer.Write("RIFF"u8);
            // The RIFF size counts everything after this field: 36 header bytes plus the data,
            // e.g. 36 + 8000 × 2 samples × 2 bytes = 32036.
            writer.Write(36 + rate * 2 * 2);
            writer.Write("WAVEfmt "u8);
            // A 16-byte format chunk, then format 1 (PCM) and 1 channel.
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(rate);
            // The byte rate is rate × 2 bytes per sample (16000), followed by a block align of 2
            // and 16 bits per sample.
            writer.Write(rate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write("data"u8);
            // The data size is 16000 samples of 2 bytes, i.e. 32000 bytes, which is 2 s at 8000
            // samples per second.
            writer.Write(rate * 2 * 2);
            for (int i = 0; i < rate * 2; i++)
            {
                // Sample i falls at i / 8000 s. An amplitude of 8000 stays well inside the 16-bit
                // range of ±32767, so the cast never overflows.
                writer.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
            }
            return file;
        }
    }
}
