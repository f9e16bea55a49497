/*
 * Handles three player events for the local video page: media loading, a request for account
 * details and saving favourites. OnMediaLoaded does its UI work through DispatcherHelper and only
 * then enables repeat, starts position updates and loads tracks. ShowUserInfo queries the current
 * URL for user info and falls back to the cached AccountInfo. WriteFavorites turns the favourites
 * collection into MagChannel records and hands them to Database to store per account.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using libmpv.Extensions;
using belreren.Classes;
using belreren.Helpers;
using belreren.M3U.Xtream.Entities;

namespace belreren.Pages.VideoPlayer
{
    public partial class LocalPlayer
    {
        private async void OnMediaLoaded()
        {
            // The controls and bound properties here are touched through the dispatcher, and
            // awaiting it means the work below runs only after this block has finished.
            await DispatcherHelper.RunAsyncOnUI(() =>
            {
                _player.HideLogo();
                ItemSubDownload.IsEnabled = true;
                MenuRecording.IsEnabled = true;
                AspectMenu.IsEnabled = true;
                CropMenu.IsEnabled = true;
                MediaLoadedVisibility = Visibility.Visible;

                if (_epgItemTemp != null)
                    EpgNotification = _epgItemTemp;

                if (CurrentEntry != null)
                {
                    // Clipboard entries get their title from the player. The list item is replaced
                    // with a clone at Index - 1, treating Index as one-based, so an entry with
                    // Index 3 replaces slot 2.
                    if (CurrentEntry.UrlType == M3U.UrlTypeEnum.Clipboard)
                    {
                        CurrentEntry.Title = _player.MediaTitle;
                        FullChannelName.Text = _player.MediaTitle;
                        _liveCollectionEntry.ReplaceAt(CurrentEntry.Index - 1, CurrentEntry.Clone());
                    }

                    if (!StringExtensions.IsEmpty(CurrentEntry.SubtitlePath))
                        _player.AddSubtitle(CurrentEntry.SubtitlePath);
                }

                NotificationMessage = StringExtensions.FastConcat(_playerPlayingString, ": ", _player.MediaTitle);
                AppSettings.Log.Write(StringExtensions.FastConcat("MLoaded: ", _player.MediaTitle, " | URL: ", _player.CurrentUrl, " | "));
            });

            // Repeat, position updates and track loading start only once the loaded UI state is in
            // place.
            IsRepeatEnabled = true;
            _positionUpdate?.Start();
            LoadAllTracks();
        }

        private async void ShowUserInfo()
        {
            // The flag stops a second click from starting another request while one is still
            // running. It is cleared at the end.
            if (IsUserInfoOpen)
                return;

            IsUserInfoOpen = true;

            MagUserInfo userInfo = null;

            if (StringExtensions.IsNotEmpty(_player.CurrentUrl) &&
                StringExtensions.FastIndexOfString(_player.CurrentUrl, "") == -1)
            {
                userInfo = await M3U.M3UFile.Instance.GetUserInfoAsync(_player.CurrentUrl, _stbUserAgent, CancellationToken.None);
            }

            if (userInfo != null)
            {
                // A numeric exp_date is read as a Unix timestamp. For example, "0" is not above
                // zero, so the cached AccountInfo expiry is used, or empty if there is none.
                // Non-numeric values are blanked.
                if (StringExtensions.IsDigit(userInfo.exp_date))
                {
                    var expDate = FastNumber.ParseLong(userInfo.exp_date);

                    if (expDate > 0L)
                        userInfo.exp_date = UnixtimeExtensions.ParseUnixTimestampToString(expDate);
                    else
                        userInfo.exp_date = AccountInfo != null && StringExtensions.IsNotEmpty(AccountInfo.exp_date)
                            ? AccountInfo.exp_date
                            : "";
                }
                else
                {
                    userInfo.exp_date = "";
                }

                NotificationMessage = StringExtensions.FastConcat(
                    "", userInfo.status,
                    "", userInfo.exp_date,
                    "", userInfo.max_connections,
                    "", userInfo.active_cons);
            }
            else if (AccountInfo != null && StringExtensions.IsNotEmpty(AccountInfo.exp_date))
            {
                // While the reload-account button is visible, only the cached expiry is shown
                // instead of the full status.
                NotificationMessage = ReloadAccountButton.Visibility != Visibility.Visible
                    ? StringExtensions.FastConcat(
                        "", AccountInfo.status,
                        "", AccountInfo.exp_date,
                        "", AccountInfo.max_connections,
                        "", AccountInfo.active_cons)
                    : StringExtensions.FastConcat("", AccountInfo.exp_date);
            }

            IsUserInfoOpen = false;
        }

        private async void WriteFavorites()
        {
            // An emptied list is written too, so removing the last favourite lasts.
            // The account name goes through GetSafeFileName before it becomes part of a file name.
            // If the result is null or empty, nothing is saved.
            var flushAccountName = AccountName.GetSafeFileName('_');

            if (!string.IsNullOrEmpty(flushAccountName))
            {
                var favorites = new List<MagChannel>(_favoriteCollectionEntry.Count);
                // Each item's Index is overwritten with the callback's index, so stored indexes
                // follow the current order of the list.
                _favoriteCollectionEntry.ForEachEnumerable((item, index) =>
                {
                    item.Index = index;
                    favorites.Add(new MagChannel()
                    {
                        name = item.Title,
                        cmd = item.Url,
                        logo = item.LogoUrl,
                        id = item.Id,
                        tv_genre_id = item.GenreId,
                        use_http_tmp_link = item.UseHttpTmpLink
                    });
                }, 1, default);

                // The list is awaited here, but nothing in this method handles a failed write.
                await Database.WriteFavoritesToFileAsync(flushAccountName, favorites);
            }
        }
    }
}
