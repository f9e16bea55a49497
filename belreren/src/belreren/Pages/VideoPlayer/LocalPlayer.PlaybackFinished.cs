/*
 * Reacts to the end of playback in two stages. Unless a URL is being opened, it stops position
 * updates and resets the player on the UI thread. Then, if repeat is on, it waits 250 ms and
 * restarts playback according to RepeatMode.
 */
using belreren.Helpers;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;
#pragma warning disable

namespace belreren.Pages.VideoPlayer
{
    public partial class LocalPlayer : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Because this is async void, whoever raises the event does not wait for it, but inside it
        /// the reset dispatch is awaited before the repeat step begins.
        /// </summary>
        private async void HandlePlaybackFinished(object sender,
                                                  EventArgs e)
        {
            // While IsOpeningUrl is true the reset is skipped, but the repeat logic below still
            // runs.
            if (!IsOpeningUrl)
            {
                // The null-conditional call tolerates a missing _positionUpdate.
                _positionUpdate?.Stop();
                // Clearing the channel name, setting the notification, logging and resetting all
                // run together in one UI-thread dispatch.
                await DispatcherHelper.RunAsyncOnUI(() =>
                                  {
                                      FullChannelName.Text = libmpv.Extensions.StringExtensions.Empty;
                                      NotificationMessage = _playbackFinishedString;
                                      AppSettings.Log.Write(LocalizedText.alh(-147264616));
                                      ResetPlayer();
                                  });
            }
            if (IsRepeatEnabled)
            {
                switch (RepeatMode)
                {
                    case RepeatModeKind.RepeatOne:
                        // RepeatOne with no current entry ends the handler without replaying
                        // anything.
                        if (CurrentEntry == null)
                        {
                            return;
                        }
                        await Task.Delay(250);
                        await DispatcherHelper.RunAsyncOnUI(() =>
                                          {
                                              PlayAsync(CurrentEntry);
                                              NotificationMessage = _repeatOneString;
                                          });
                        break;
                    case RepeatModeKind.Shuffle:
                        await Task.Delay(250);
                        await DispatcherHelper.RunAsyncOnUI(() =>
                                          {
                                              ShuffleCurrent(true);
                                              NotificationMessage = _shuffleString;
                                          });
                        break;
                    case RepeatModeKind.Cycle:
                        await Task.Delay(250);
                        await DispatcherHelper.RunAsyncOnUI(() =>
                                          {
                                              // ItemSubDownload is disabled before MoveCurrent
                                              // runs, within the same dispatch.
                                              ItemSubDownload.IsEnabled = false;
                                              MoveCurrent(true);
                                              NotificationMessage = _repeatAllString;
                                          });
                        break;
                    // Any other mode ends without restarting playback.
                    default:
                        return;
                }
            }
        }
    }
}
