/*
 * Handles a menu pick that loads the video and series lists for one category. It first cancels any
 * running loads, may ask for the parental PIN, and posts the category name as a notification. Then
 * it shows a wait page and fetches both playlists on a worker thread under fresh cancellation
 * sources.
 */
namespace belreren.Pages.VideoPlayer
{
  using System.Threading;
  using System.Threading.Tasks;
  using System.ComponentModel;
  using System.Windows.Controls;
  using libmpv.Extensions;
  using belreren.Controls.OpenDialog;
  using belreren.Controls.MessageBox;
  using belreren.Pages.Other;

  public partial class LocalPlayer : Page, INotifyPropertyChanged
	{
		private async void MenuClickDownloadVod(string categoryId, int urlType, string categoryName)
		{
      // The 100 ms delay gives running work time to see the cancel before its source is disposed.
      if (_logoCancelToken != null && !_logoCancelToken.IsCancellationRequested)
      {
        _logoCancelToken.Cancel(false);
        await Task.Delay(100);
        // Re-checked after the await, since another call may have cleared the field during the
        // delay, or put its own live source there, which stays.
        if (_logoCancelToken != null && _logoCancelToken.IsCancellationRequested)
        {
          _logoCancelToken.Dispose();
          _logoCancelToken = null;
        }
      }
      // An empty id falls back to the fixed restricted category, so it always goes through the PIN
      // check below.
      if (string.IsNullOrEmpty(categoryId))
        categoryId = "멤버쉽 전용";
      if (FilterText.IsNotEmpty()) {
        SearchBoxClear();
      }
      var playerPin = AppSettings.ConfigMng.ParentalControlPin;
			// A PIN is asked only when one is set and the category is the restricted one or its
			// name contains any of playerPinTexts, ignoring case.
			if (playerPin.IsNotEmpty() && (categoryId == "멤버쉽 전용" || categoryName.IndexOfAnyArrayInsensitive(this.playerPinTexts) != -1))
      {
        var result = await PinDialog.Show(playerPin, this);
        // Any answer but Yes ends the load; only No posts the error message.
        if (result != MsgBoxResult.Yes)
        {
          if (result == MsgBoxResult.No)
          {
					  NotificationMessage = this._playerPinErrorMessage;
          }
          return;
        }
      }
      if (categoryName.IsNotEmpty())
      {
        NotificationMessage = this._playerCategoryString + " - " + categoryName;
      }
      if (_magCancelToken != null && !_magCancelToken.IsCancellationRequested)
      {
        _magCancelToken.Cancel(false);
        await Task.Delay(100);
        // A second call may have put its own live source in the field during the delay; that one
        // stays.
        if (_magCancelToken != null && _magCancelToken.IsCancellationRequested)
        {
          _magCancelToken.Dispose();
          _magCancelToken = null;
        }
      }
      _magCancelToken = new CancellationTokenSource();
      _logoCancelToken = new CancellationTokenSource();
      var waiter = new PleaseWait();
      waiter.CancelClick += this.PleaseWaitCancelClick;
			this.AddPage(waiter);
      this._vodCollectionEntry.Clear();
      string vodUrl;
      // Types 0 to 2 take the name as the whole URL and store it as the prefix; other types append
      // the name to that prefix, so "a/" plus "b" gives "a/b".
      switch (urlType)
      {
  			case 0:
  			case 1:
  			case 2:
  				vodUrl = categoryName;
          CurrentVodName = categoryName;
          break;
  			default:
          vodUrl = CurrentVodName + categoryName;
          break;
      }
			// The token only stops the task from starting; the video list is fetched before the
			// series list.
			await Task.Run(async () =>
      {
			await GetMenuItemVodsPlaylist(vodUrl);
			await GetMenuItemSeriesPlaylist(vodUrl);
    }, _magCancelToken.Token);
		}
	}
}
