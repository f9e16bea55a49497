/*
 * Tests the Database store and AppSettings.ConfigMng on a fresh temporary config folder per test:
 * the constructor points ConfigDir there and empties the in-memory accounts, and Dispose deletes
 * the folder. Most checks reload from the files, so they test what was written, not only what sits
 * in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using belreren.Classes;
using belreren.Data;
using belreren.M3U.Xtream.Entities;
using Xunit;

namespace belreren.Tests
{
    /// <summary>
    /// Disabling parallelization keeps these tests from running beside any other collection, since
    /// they all change the same static ConfigDir and account list.
    /// </summary>
    [CollectionDefinition("ConfigDir", DisableParallelization = true)]
    public class ConfigDirCollection
    {
    }

    /// <summary>
    /// Database and the settings on a temporary ConfigDir.
    /// </summary>
    [Collection("ConfigDir")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder name.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "belreren-tests-" + Guid.NewGuid().ToString("N"));

        public DatabaseTests()
        {
            AppSettings.ConfigMng.ConfigDir = _dir;
            // Without this the previous test's accounts would still be in memory here.
            Database.DataAccount = new List<Account>();
        }

        public void Dispose()
        {
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        private static Account Acc(string name, string address) => new Account { Name = name, Address = address, RequestMethod = "GET" };

        [Fact]
        public async Task Accounts_AddEditRemove_AndReloadFromFile()
        {
            Assert.False(await Database.RemoveAccountAsync(Acc("none", "")));

            await Database.AddAccountAsync(Acc("a", "first"));
            await Database.AddAccountAsync(Acc("b", "http://b/"));
            await Database.AddAccountAsync(Acc("a", "second"));
            Assert.True(await Database.EditAccountAsync(Acc("b", ""), Acc("c", "http://c/")));
            Assert.False(await Database.EditAccountAsync(null, Acc("d", "http://d/")));
            Assert.True(await Database.RemoveAccountAsync(Acc("a", "")));

            // Emptying the list before loading makes the checks read the accounts file.
            Database.DataAccount = new List<Account>();
            await Database.LoadDatabaseAsync();
            Assert.Equal(new[] { "a:first", "c:http://c/" }, Database.DataAccount.Select(a => a.Name + ":" + a.Address));
            Assert.Equal("GET", Database.DataAccount[1].RequestMethod);
        }

        [Fact]
        public async Task FavoritesAndHiddenGroups_RoundTrip()
        {
            // With no file yet, favorites read as null but hidden groups as an empty list.
            Assert.Null(await Database.ReadFavoritesFromFileAsync("acc"));
            Assert.Empty(await Database.ReadHideGroupFromFileAsync("acc"));

            await Database.WriteFavoritesToFileAsync("acc", new List<MagChannel> { new MagChannel { id = "7", name = "News", cmd = "http://s/7", use_http_tmp_link = 1 } });
            await Database.WriteHideGroupToFileAsync("acc", new List<string> { "Adult", "Radio" });

            var favorite = Assert.Single(await Database.ReadFavoritesFromFileAsync("acc"));
            Assert.Equal(("7", "News", "http://s/7", 1), (favorite.id, favorite.name, favorite.cmd, favorite.use_http_tmp_link));
            Assert.Equal(new[] { "Adult", "Radio" }, await Database.ReadHideGroupFromFileAsync("acc"));

            Database.DeleteHideGroupFile("acc");
            Assert.Empty(await Database.ReadHideGroupFromFileAsync("acc"));
        }

        [Fact]
        public async Task BackupAndRestore_BringBackTheAccountsFile()
        {
            await Database.AddAccountAsync(Acc("kept", "http://k/"));
            var backup = Path.Combine(_dir, "backup.json");
            await Database.BackupDatabaseToFile(backup);
            await Database.RemoveAccountAsync(Acc("kept", ""));

            // Reloading after the restore makes the check read the accounts file the restore left.
            await Database.RestoreDatabaseFromFile(backup);
            await Database.LoadDatabaseAsync();
            Assert.Equal("kept", Assert.Single(Database.DataAccount).Name);
        }

        [Fact]
        public async Task AnUnreadableAccountsFile_IsKeptAsideBeforeTheNextSave()
        {
            Directory.CreateDirectory(_dir);
            var file = Path.Combine(_dir, "accounts.json");
            // Truncated JSON: the test expects this text to be copied to accounts.json.bak when
            // the next add saves, not lost.
            File.WriteAllText(file, "[{\"Name\":\"lost");
            await Database.LoadDatabaseAsync();
            await Database.AddAccountAsync(Acc("new", "http://n/"));
            Assert.Equal("[{\"Name\":\"lost", File.ReadAllText(file + ".bak"));
        }

        [Fact]
        public void Settings_SavedAndReadBack()
        {
            AppSettings.ConfigMng.Instance.Volume = 42;
            AppSettings.ConfigMng.Instance.Language = "de-de";
            AppSettings.ConfigMng.ParentalControlPin = "1234";

            // No save call is made, so the test expects these assignments alone to reach the file
            // that Load reads back.
            AppSettings.ConfigMng.Load();
            Assert.Equal((42d, "de-de", "1234"), (AppSettings.ConfigMng.Instance.Volume, AppSettings.ConfigMng.Instance.Language, AppSettings.ConfigMng.ParentalControlPin));
        }

        /// <summary>
        /// The first case has scheme, port and path and a six-part MAC in mixed-case hex; the
        /// second lacks the scheme and has five MAC parts, so both are expected invalid.
        /// </summary>
        [Theory]
        [InlineData("http://portal.example:8080/c/", "00:1A:79:12:34:ab", true, true)]
        [InlineData("portal.example/c/", "00:1A:79:12:34", false, false)]
        public void Validation_PortalAndMac(string portal, string mac, bool portalValid, bool macValid)
        {
            Assert.Equal(portalValid, portal.IsValidPortal());
            Assert.Equal(macValid, mac.IsValidMac());
        }
    }
}
