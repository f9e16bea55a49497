using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using belreren.Extensions;
using belreren.Logging;
using belreren.M3U;
using belreren.Scheduling;
using Xunit;

namespace belreren.Tests
{
    /// <summary>
    /// The small parts the jobs rest on: the log, the recording scheduler, Hash, file paths and the
    /// user-info call.
    /// </summary>
    [Collection("ConfigDir")]
    public class SupportTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "belreren-support-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            AppSettings.ConfigMng.Instance.IsLogging = false;
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        [Fact]
        public void LogWriter_WritesTheDailyHeaderOnce_AndNothingWhenOff()
        {
            var writer = new LogWriter(_dir);
            AppSettings.ConfigMng.Instance.IsLogging = false;
            writer.Write("hidden");
            Assert.False(Directory.Exists(Path.Combine(_dir, "Logs")));

            AppSettings.ConfigMng.Instance.IsLogging = true;
            writer.Write("first");
            writer.Write("second");
            var file = Assert.Single(Directory.GetFiles(Path.Combine(_dir, "Logs")));
            Assert.Equal("SFLog" + DateTime.Now.ToString("yyyyMMdd") + ".txt", Path.GetFileName(file));
            var lines = File.ReadAllLines(file);
            Assert.Single(lines, l => l.StartsWith("Log file created:"));
            Assert.Equal(new[] { "first", "second" }, lines.Where(l => l == "first" || l == "second"));
        }

        [Fact]
        public void Scheduler_StartsAndStopsWhenDue_OneActionPerCheck()
        {
            SchedulerService.ClearSchedules();
            Assert.Null(SchedulerService.GetAllSchedules());
            SchedulerService.ScheduleRecording(DateTime.Now.AddHours(1), DateTime.Now.AddHours(2));
            Assert.Equal(ScheduledAction.None, SchedulerService.CheckSchedules());

            SchedulerService.ClearSchedules();
            SchedulerService.ScheduleRecording(DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(-1));
            Assert.Equal(ScheduledAction.StartRecording, SchedulerService.CheckSchedules());
            Assert.Equal(ScheduledAction.StopRecording, SchedulerService.CheckSchedules());
            Assert.False(SchedulerService.HasScheduledTasks());

            SchedulerService.ScheduleRecording(DateTime.Now.AddMinutes(-1), DateTime.Now.AddHours(1));
            var id = SchedulerService.GetNextEntry().OperaionId;
            Assert.Equal(2, SchedulerService.RemoveOperation(id));
        }

        [Fact]
        public void Hash_DigestsOnKnownValues()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hash.Md5Hash("abc", 0, 'a', "none"));
            Assert.Equal("A9993E36", Hash.Sha1Hash("abc", 8, 'A', "none"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hash.Sha256Hash("abc", 0, 'a', "none"));
            Assert.Equal("none", Hash.Md5Hash("", 0, 'a', "none"));
            Assert.Matches("^[01]{12}$", Hash.RandomGenerator(12, "01"));
        }

        [Fact]
        public void FilePaths_CapturePathInNewFolder_AndRenameReplacesTarget()
        {
            var capture = Path.Combine(_dir, "shots").GetCaptureFilePath("snap", ".png");
            Assert.True(Directory.Exists(Path.Combine(_dir, "shots")));
            Assert.Matches(@"^snap-\d+-\d+-\d+-\d+-\d+-\d+-\d+\.png$", Path.GetFileName(capture));

            File.WriteAllText(capture, "new");
            var target = Path.Combine(_dir, "target.png");
            File.WriteAllText(target, "old");
            capture.FileRename(target);
            Assert.Equal("new", File.ReadAllText(target));
            Assert.False(File.Exists(capture));
        }

        [Theory]
        [InlineData("""{"user_info":{"username":"u","status":"Active","exp_date":"1700000000","max_connections":1}}""", "Active")]
        [InlineData("""{"server_info":{"url":"panel.example"}}""", null)]
        public async Task GetUserInfo_ReadsUserInfoFromThePlayerApiReply(string reply, string status)
        {
            belreren.M3U.Xtream.Entities.MagUserInfo info = null;
            await HttpClientExTests.ServeAsync(200, reply, async url => info = await M3UFile.Instance.GetUserInfoAsync(url, "VLC/3.0", CancellationToken.None));
            Assert.Equal(status, info?.status);
        }
    }
}
