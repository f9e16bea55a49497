using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using libmpv;
using libmpv.Extensions;
using libmpv.FastJson;
using libmpv.FastJson.Enums;
using belreren.Extensions;
using belreren.M3U.Xtream.Entities;

namespace belreren.Classes;

/// <summary>
/// Static store for saved accounts. Every change rewrites the whole list to the database file in
/// the settings folder, and all the account methods share one list.
/// </summary>
public class Database
{
    private static List<Account> _dataAccount = new List<Account>();
    public static List<Account> DataAccount
    {
        get { return _dataAccount; }
        set { _dataAccount = value; }
    }

    /// <summary>
    /// Reads the data base asynchronous.
    /// </summary>
    public static async Task LoadDatabaseAsync()
    {
        //Read saved account
        await Task.Run(() =>
        {
            // Returns null when the folder was missing, the file is absent or unreadable, or
            // parsing fails (an unreadable file is first copied to accounts.json.bak). In those
            // cases the list already in memory is kept.
            var readSavedAccount = ReadAccountFromFile(Path.Combine(AppSettings.ConfigMng.ConfigDir, Constants.DataBaseName));
            if (readSavedAccount != null)
                _dataAccount = readSavedAccount;
        });
    }

    /// <summary>
    /// Adds the account asynchronous.
    /// </summary>
    /// <param name="account">The account.</param>
    public static async Task AddAccountAsync(Account account)
    {
        // Runs on a worker thread and mutates the shared static list with no locking, so
        // overlapping add, edit and remove calls can race.
        await Task.Run(() =>
        {
            _dataAccount.Add(account);
            WriteAccountsToFile(_dataAccount);
        });
    }

    /// <summary>
    /// Edits the account asynchronous.
    /// </summary>
    /// <param name="oldAccount">The old account.</param>
    /// <param name="newAccount">The new account.</param>
    public static async Task<bool> EditAccountAsync(Account oldAccount, Account newAccount)
    {
        // Yields true even if no account matched the name; false if the edit threw.
        return await Task.Run(() =>
        {
            try
            {
                var oldAccountName = oldAccount.Name;
                // Matches by Name, and only the first match is replaced. If newAccount has a
                // different name, later edits must use that new name.
                for (var i = 0; i < _dataAccount.Count; i++)
                {
                    if (_dataAccount[i].Name.EqualsFast(oldAccountName))
                    {
                        _dataAccount[i] = newAccount;
                        break;
                    }
                }
                // Written even when nothing matched, so an unchanged list still rewrites the file.
                WriteAccountsToFile(_dataAccount);
                return true;
            }
            catch
            {
                // ignored
            }
            return false;
        });
    }

    /// <summary>
    /// Removes the account asynchronous.
    /// </summary>
    /// <param name="account">The account.</param>
    public static async Task<bool> RemoveAccountAsync(Account account)
    {
        return await Task.Run( () =>
        {
            try
            {
                var accToDelete = account.Name;
                // An empty list returns false without touching the file. A non-empty list returns
                // true even when no name matched.
                if (_dataAccount.Count > 0)
                {
                    // Scans from the end, so with duplicate names the last one is removed.
                    for (var i = _dataAccount.Count - 1; i >= 0; i--)
                    {
                        if (_dataAccount[i].Name.EqualsFast(accToDelete))
                        {
                            _dataAccount.RemoveAt(i);
                            break;
                        }
                    }
                    WriteAccountsToFile(_dataAccount);
                    return true;
                }
            }
            catch
            {
                // ignored
            }
            return false;
        });
    }

    /// <summary>
    /// A missing config folder is created and null is returned, because no file can exist in a
    /// folder that was just made.
    /// </summary>
    private static List<Account>? ReadAccountFromFile(string filePath)
    {
        var directoryPath = AppSettings.ConfigMng.ConfigDir;
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
            return null;
        }

        try
        {
            if (File.Exists(filePath))
            {
                using (var fileStream = FileHelper.XOpenRead(filePath))
                {
                    return JsonConvert.Deserialize<List<Account>>(fileStream);
                }
            }
        }
        catch 
        {
            // An unreadable file is copied aside, so the next save does not erase the accounts
            // it holds.
            try { filePath.FileCopy(filePath + ".bak"); } catch { }
        }

        return null;
    }

    /// <summary>
    /// Writes the accounts to file.
    /// </summary>
    /// <param name="list">The list.</param>
    public static void WriteAccountsToFile(List<Account> list)
    {
        var directoryPath = AppSettings.ConfigMng.ConfigDir;
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }

        //Write to file
        try
        {
            // Failures while opening or serialising are swallowed, so callers cannot tell that the
            // file on disk may be stale.
            using (var fileStream = FileHelper.XWrite(Path.Combine(directoryPath, Constants.DataBaseName)))
            {
                JsonConvert.Serialize(fileStream, list, JsonTextFormatting.Indented);
            }
        }
        catch
        {
            // ignored
        }
    }


    /// <summary>
    /// Reads the favorites from file asynchronous.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    public static async Task<List<MagChannel>?> ReadFavoritesFromFileAsync(string fileName)
    {
        // Favourites live directly in the config folder under the caller's file name. Null means
        // there is nothing to load.
        return await Task.Run<List<MagChannel>?>(() =>
        {
            var directoryPath = AppSettings.ConfigMng.ConfigDir;
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
                return null;
            }

            try
            {
                var filePath = Path.Combine(directoryPath, fileName);
                if (File.Exists(filePath))
                {
                    using (var fileStream = FileHelper.XOpenRead(filePath))
                    {
                        return JsonConvert.Deserialize<List<MagChannel>>(fileStream);
                    }
                }
            }
            catch
            {
                // ignored
            }

            return null;
        });
    }

    /// <summary>
    /// Writes the favorites to file asynchronous.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="list">The list.</param>
    public static async Task WriteFavoritesToFileAsync(string fileName, List<MagChannel> list)
    {
        await Task.Run(() =>
        {
            var directoryPath = AppSettings.ConfigMng.ConfigDir;
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            //Write to file
            try
            {
                using (var fileStream = FileHelper.XWrite(Path.Combine(directoryPath, fileName)))
                {
                    JsonConvert.Serialize(fileStream, list, JsonTextFormatting.Indented);
                }
            }
            catch
            {
                // ignored
            }
        });
    }

    #region Hide Group

    /// <summary>
    /// Reads the hide group from file asynchronous.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    public static async Task<List<string>?> ReadHideGroupFromFileAsync(string fileName)
    {
        // Unlike the other readers, this returns an empty list rather than null when the file is
        // missing or unreadable, so callers can add to the result directly.
        return await Task.Run<List<string>?>(() =>
        {
            try
            {
                // Hidden groups use one file per name, "<fileName>.json", inside the hide_group
                // subfolder.
                var filePath = Path.Combine(AppSettings.ConfigMng.ConfigDir, "hide_group", fileName + ".json");
                if (File.Exists(filePath))
                {
                    using (var fileStream = FileHelper.XOpenRead(filePath))
                    {
                        return JsonConvert.Deserialize<List<string>>(fileStream);
                    }
                }
            }
            catch
            {
                // ignored
            }

            return new List<string>();
        });
    }

    /// <summary>
    /// Writes the hide group to file asynchronous.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="list">The list.</param>
    public static async Task WriteHideGroupToFileAsync(string fileName, List<string> list)
    {
        await Task.Run(() =>
        {
            var directoryPath = Path.Combine(AppSettings.ConfigMng.ConfigDir, "hide_group");
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            //Write to file
            try
            {
                using (var fileStream = FileHelper.XWrite(Path.Combine(directoryPath, fileName + ".json")))
                {
                    JsonConvert.Serialize(fileStream, list, JsonTextFormatting.Indented);
                }
            }
            catch
            {
                // ignored
            }
        });
    }

    /// <summary>
    /// Takes the bare name; the ".json" suffix is added here, as in the reader and writer.
    /// </summary>
    public static void DeleteHideGroupFile(string fileName)
    {
        var hideGroupPath = Path.Combine(AppSettings.ConfigMng.ConfigDir, "hide_group", fileName + ".json");
        FilePathExtensions.FileDelete(hideGroupPath);
    }

    #endregion

    /// <summary>
    ///     Restore database from file
    /// </summary>
    public static async Task RestoreDatabaseFromFile(string destFileName)
    {
        await Task.Run(() =>
        {
            // Replaces only the file on disk. DataAccount stays as it was until LoadDatabaseAsync
            // runs again.
            FilePathExtensions.FileCopy(destFileName, Path.Combine(AppSettings.ConfigMng.ConfigDir, Constants.DataBaseName));
        });
    }

    public static async Task BackupDatabaseToFile(string destFileName)
    {
        await Task.Run(() =>
        {
            FilePathExtensions.FileCopy(Path.Combine(AppSettings.ConfigMng.ConfigDir, Constants.DataBaseName), destFileName);
        });
    }
}
