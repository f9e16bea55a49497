/*
 * Saves the player's hidden-group set for the current account by passing _hideGroups and the
 * account name to the database writer on a background task.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using libmpv.Extensions;
using libmpv.Player;
using libmpv.Player.AudioDevice;

using belreren.Classes;
using belreren.Language;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using belreren.Pages.Other;
using belreren.Scheduling;

namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// Interaction logic for LocalPlayer.xaml
    /// </summary>
    public partial class LocalPlayer
    {
        private async Task SaveHiddenGroupsAsync()
        {
            // Task.Run runs the write off the calling thread, so a UI-thread caller can await it
            // without blocking; the account name goes through GetSafeFileName with '_' before the
            // writer receives it.
            await Task.Run(async () => await Classes.Database.WriteHideGroupToFileAsync(AccountName.GetSafeFileName('_'), _hideGroups));
        }
    }
}
