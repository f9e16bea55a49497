/*
 * Runs the player page's asynchronous loading steps as explicit async state machines, plus small
 * context objects that carry state into callbacks. Each machine keeps a State number: -1 while
 * running, a non-negative value while suspended on an awaiter, and -2 once finished; MoveNext
 * resumes at the matching step, and the step helpers return true when they have suspended and
 * false when the work is done. The owner's _magCancelToken and _logoCancelToken are shared by all
 * paths, and whoever replaces or ends a load cancels the source, waits 100 ms, then disposes it
 * only if the field still holds a cancelled one. A VOD load goes from cache or fetch, to applying
 * the result on the UI thread, to stopping the load source, and then to refreshing or cancelling
 * logos; a category open cancels logos, checks the parental PIN, cancels the old load and then
 * starts a new background load. Dropped files either start a playlist load, replace the subtitle,
 * or are appended as playable entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static belreren.AppSettings;
using libmpv.Extensions;
using belreren.Classes;
using belreren.Controls.MessageBox;
using belreren.Controls.OpenDialog;
using belreren.Extensions;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using belreren.Pages.Other;

namespace belreren.Pages.VideoPlayer
{
	public partial class LocalPlayer : Page, INotifyPropertyChanged, IComponentConnector
	{
		private sealed partial class VodLoadContext
		{
			internal partial struct VodLoadStateMachine : IAsyncStateMachine
			{
				/// <summary>
				/// Resumes the load from the step stored in State; the builder is completed only
				/// when Advance reports that no awaiter is pending, so one call never both suspends
				/// and completes.
				/// </summary>
				void IAsyncStateMachine.MoveNext()
				{
					LocalPlayer.VodLoadContext context = this.Context;
					try
					{
						if (this.Advance(context))
						{
							return;
						}
					}
					catch (Exception exception)
					{
						// An exception from any step ends the machine in state -2 and drops the
						// holder before the exception is handed to the builder.
						this.State = -2;
						this.Result = null;
						this.Builder.SetException(exception);
						return;
					}
					this.State = -2;
					this.Result = null;
					this.Builder.SetResult();
				}

				/// <summary>
				/// State 0 is the 50 ms cache delay, 1 and 2 the two fetch paths, 3 the UI apply, 4
				/// the load-cancel delay, 5 the logo update and 6 the logo-cancel delay; any other
				/// value, such as -1 on the first call, starts at LoadPlaylist.
				/// </summary>
				private bool Advance(LocalPlayer.VodLoadContext context)
				{
					switch (this.State)
					{
					case 0:
						this.ResumeDelay().GetResult();
						return this.ShowPlaylist(context);
					case 1:
					case 2:
						// Both fetch states yield PlaylistData, so they share one resume path.
						this.Result.Playlist = this.ResumePlaylist().GetResult();
						return this.ShowPlaylist(context);
					case 3:
						this.ResumeDelay().GetResult();
						return this.StopLoading(context);
					case 4:
						this.ResumeDelay().GetResult();
						// Finishes what StopLoading began before it suspended, then continues to
						// the logo step.
						if (context.Owner._magCancelToken != null && context.Owner._magCancelToken.IsCancellationRequested)
						{
							context.Owner._magCancelToken.Dispose();
							context.Owner._magCancelToken = null;
						}
						return this.RefreshLogos(context);
					case 5:
						this.ResumeDelay().GetResult();
						// The logo update was the last step, so the machine completes here.
						return false;
					case 6:
						this.ResumeDelay().GetResult();
						if (context.Owner._logoCancelToken != null && context.Owner._logoCancelToken.IsCancellationRequested)
						{
							context.Owner._logoCancelToken.Dispose();
							context.Owner._logoCancelToken = null;
						}
						return false;
					default:
						return this.LoadPlaylist(context);
					}
				}

				/// <summary>
				/// A cache entry counts as a hit only when the list for CacheKey is non-null and
				/// non-empty; an empty or null list falls through to a fetch.
				/// </summary>
				private bool LoadPlaylist(LocalPlayer.VodLoadContext context)
				{
					this.Result = new LocalPlayer.PlaylistHolder();
					this.Result.Context = context;
					if (context.Owner._vodDict.TryGetValue(context.CacheKey, out this.Result.Entries) && this.Result.Entries != null && this.Result.Entries.Count > 0)
					{
						this.Result.Playlist = new PlaylistData(null, this.Result.Entries, null, null, null, context.Owner.AccountType, null, null);
						// The cached path also waits 50 ms before showing the list, suspending in
						// state 0 when the delay is still running.
						TaskAwaiter taskAwaiter = Task.Delay(50).GetAwaiter();
						if (this.Suspend(ref taskAwaiter, 0))
						{
							return true;
						}
						taskAwaiter.GetResult();
						return this.ShowPlaylist(context);
					}
					TaskAwaiter<PlaylistData> playlistAwaiter;
					int state;
					// UserPass accounts fetch through PortalClient and other accounts fetch page 0
					// through MagClient; both read _magCancelToken.Token, so the field must
					// already hold a live source or the load faults.
					if (context.Owner.AccountType == PortalType.UserPass)
					{
						playlistAwaiter = PortalClient.GetInstance().LoadVodPlaylistAsync(context.CategoryId, context.Owner._magCancelToken.Token).GetAwaiter();
						state = 1;
					}
					else
					{
						playlistAwaiter = MagClient.GetInstance().LoadPlaylistPageAsync(context.CategoryId, 0, context.Owner._magCancelToken.Token).GetAwaiter();
						state = 2;
					}
					// A fetch that has already finished is consumed inline without suspending.
					if (!playlistAwaiter.IsCompleted)
					{
						this.State = state;
						this.PlaylistAwaiter = playlistAwaiter;
						this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter<PlaylistData>, LocalPlayer.VodLoadContext.VodLoadStateMachine>(ref playlistAwaiter, ref this);
						return true;
					}
					this.Result.Playlist = playlistAwaiter.GetResult();
					return this.ShowPlaylist(context);
				}

				/// <summary>
				/// The dispatcher call is awaited before StopLoading, so the load source is
				/// cancelled only after the result has been applied on the UI thread.
				/// </summary>
				private bool ShowPlaylist(LocalPlayer.VodLoadContext context)
				{
					TaskAwaiter taskAwaiter = DispatcherHelper.InvokeAsyncOnUI(this.Result.ApplyVodResult).GetAwaiter();
					if (this.Suspend(ref taskAwaiter, 3))
					{
						return true;
					}
					taskAwaiter.GetResult();
					return this.StopLoading(context);
				}

				private bool StopLoading(LocalPlayer.VodLoadContext context)
				{
					// The token is cancelled first and then given 100 ms before Dispose, so
					// running work can observe the cancellation. Reading Token from a disposed
					// source throws ObjectDisposedException, so a live source that a newer load
					// put in the field during the delay stays.
					if (context.Owner._magCancelToken != null && !context.Owner._magCancelToken.IsCancellationRequested)
					{
						context.Owner._magCancelToken.Cancel(false);
						TaskAwaiter taskAwaiter = Task.Delay(100).GetAwaiter();
						if (this.Suspend(ref taskAwaiter, 4))
						{
							return true;
						}
						taskAwaiter.GetResult();
						if (context.Owner._magCancelToken != null && context.Owner._magCancelToken.IsCancellationRequested)
						{
							context.Owner._magCancelToken.Dispose();
							context.Owner._magCancelToken = null;
						}
					}
					return this.RefreshLogos(context);
				}

				/// <summary>
				/// Logos are updated only when they are enabled and the logo source is live;
				/// otherwise a live source is cancelled, given 100 ms and disposed, and a missing
				/// source ends the run at once.
				/// </summary>
				private bool RefreshLogos(LocalPlayer.VodLoadContext context)
				{
					if (context.Owner.IsLogoEnabled && context.Owner._logoCancelToken != null && !context.Owner._logoCancelToken.IsCancellationRequested)
					{
						// On this path the logo source is left in place after the update finishes.
						TaskAwaiter taskAwaiter = context.Owner.UpdateLogo(UrlTypeEnum.Vod, context.Owner._logoCancelToken.Token).GetAwaiter();
						if (this.Suspend(ref taskAwaiter, 5))
						{
							return true;
						}
						taskAwaiter.GetResult();
						return false;
					}
					if (context.Owner._logoCancelToken == null)
					{
						return false;
					}
					if (!context.Owner._logoCancelToken.IsCancellationRequested)
					{
						context.Owner._logoCancelToken.Cancel(false);
						TaskAwaiter taskAwaiter = Task.Delay(100).GetAwaiter();
						if (this.Suspend(ref taskAwaiter, 6))
						{
							return true;
						}
						taskAwaiter.GetResult();
					}
					// Also reached directly when the source was already cancelled, so such a
					// source is disposed without a second delay.
					if (context.Owner._logoCancelToken != null && context.Owner._logoCancelToken.IsCancellationRequested)
					{
						context.Owner._logoCancelToken.Dispose();
						context.Owner._logoCancelToken = null;
					}
					return false;
				}

				/// <summary>
				/// A finished awaiter returns false so the caller continues inline; otherwise State
				/// and the awaiter are stored before AwaitUnsafeOnCompleted, because the builder
				/// may box this struct and run the continuation at once. True tells every caller up
				/// the chain to return.
				/// </summary>
				private bool Suspend(ref TaskAwaiter taskAwaiter, int state)
				{
					if (taskAwaiter.IsCompleted)
					{
						return false;
					}
					this.State = state;
					this.DelayAwaiter = taskAwaiter;
					this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, LocalPlayer.VodLoadContext.VodLoadStateMachine>(ref taskAwaiter, ref this);
					return true;
				}

				/// <summary>
				/// Takes the stored awaiter, clears the field and marks the machine running (-1)
				/// before the caller reads the result.
				/// </summary>
				private TaskAwaiter ResumeDelay()
				{
					TaskAwaiter taskAwaiter = this.DelayAwaiter;
					this.DelayAwaiter = default(TaskAwaiter);
					this.State = -1;
					return taskAwaiter;
				}

				/// <summary>
				/// Same as ResumeDelay, for the typed playlist awaiter.
				/// </summary>
				private TaskAwaiter<PlaylistData> ResumePlaylist()
				{
					TaskAwaiter<PlaylistData> playlistAwaiter = this.PlaylistAwaiter;
					this.PlaylistAwaiter = default(TaskAwaiter<PlaylistData>);
					this.State = -1;
					return playlistAwaiter;
				}

				[DebuggerHidden]
				void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
				{
					this.Builder.SetStateMachine(stateMachine);
				}
			}
		}

		private sealed class LogoLoadContext
		{
			/// <summary>
			/// Downloads a logo only when the entry has none yet, sending the owner's STB user
			/// agent; a null download result is replaced by the shared not-available bitmap, so
			/// Logo is non-null after a successful call.
			/// </summary>
			internal async Task LoadLogoAsync()
			{
				if (this.Entry.Logo == null)
				{
					this.Entry.Logo = (await BitmapExtensions.DownloadRemoteImageAsync(this.Entry.LogoUrl, this.Owner._stbUserAgent, this.CancelToken, 0) ?? this.Owner._notAvailableBitmapLogo);
				}
			}

			public M3UEntry Entry;

			public CancellationToken CancelToken;

			public LocalPlayer Owner;
		}

		private sealed class SubTrackClickContext
		{
			/// <summary>
			/// Called for each menu item: a MenuItem is checked exactly when its header equals
			/// Label, so every other track is unchecked; items of other types are skipped, and a
			/// header that is not a string makes the cast throw.
			/// </summary>
			internal void UpdateChecked(object item)
			{
				MenuItem menuItem = item as MenuItem;
				if (menuItem != null)
				{
					menuItem.IsChecked = ((string)menuItem.Header).EqualsFast(this.Label);
				}
			}

			public string Label;
		}

		private sealed class DroppedFilesContext
		{
			/// <summary>
			/// Handles one path of a drop; the extension is upper-cased before every comparison
			/// below.
			/// </summary>
			internal void OnFileDropped(string filePath)
			{
				LocalPlayer.ChosenFile droppedFile = new LocalPlayer.ChosenFile();
				droppedFile.Context = this;
				droppedFile.FilePath = filePath;
				droppedFile.Extension = droppedFile.FilePath.SafeExtension().FastToUpper();
				LocalPlayer.DropContext dropContext = new LocalPlayer.DropContext();
				dropContext.DroppedFile = droppedFile;
				// The first two extensions start a playlist load at the end of the method; every
				// other extension is handled inside this block and returns.
				if (!(droppedFile.Extension == LocalizedText.alh(-147259449)) && !(droppedFile.Extension == LocalizedText.alh(-147259440)))
				{
					// These four extensions replace the current subtitle; without loaded media the
					// file is ignored, but the drop is marked handled in both cases.
					if (droppedFile.Extension == LocalizedText.alh(-147267247) || droppedFile.Extension == LocalizedText.alh(-147267238) || droppedFile.Extension == LocalizedText.alh(-147267225) || droppedFile.Extension == LocalizedText.alh(-147267216))
					{
						if (this.Player._player.IsMediaLoaded)
						{
							this.Player._player.RemoveSubtitle();
							this.Player._player.AddSubtitle(droppedFile.FilePath);
							this.Player.NotificationMessage = this.Player._playerContextMenuSubtitle + LocalizedText.alh(-147260569) + droppedFile.FilePath.SafeFileName();
							this.Player.LoadAllTracks();
						}
						this.Handled = true;
						return;
					}
					// Any other file whose extension matches a drop format becomes a playable
					// entry; files that match nothing are skipped and leave Handled false.
					if (Constants.DropFormats.AnyEnumerable(droppedFile.MatchesExtension))
					{
						string fileName = droppedFile.FilePath.SafeFileName();
						// The collection is cleared only for the first accepted file of a drop, so
						// the files of one drop accumulate instead of replacing each other.
						if (!this.CollectionCleared)
						{
							this.Player._liveCollectionEntry.Clear();
							this.CollectionCleared = true;
						}
						// Indices are 1-based: on a freshly cleared collection the first file gets
						// 1 and the second gets 2.
						int index = this.Player._liveCollectionEntry.Count + 1;
						this.Player._liveCollectionEntry.Add(new M3UEntry
						{
							Index = index,
							Title = fileName,
							Url = droppedFile.FilePath,
							LogoUrl = null,
							LogoSize = ConfigMng.Instance.LogoSize,
							Logo = this.Player._notAvailableBitmapLogo,
							LogoVisible = (this.Player.IsLogoEnabled ? Visibility.Visible : Visibility.Collapsed),
							Id = null,
							Series = null,
							StreamType = null,
							Description = null,
							GenreId = null,
							UseHttpTmpLink = 0,
							UrlType = UrlTypeEnum.Clipboard
						});
						// When the new index equals PlayIndex, playback starts from the
						// collection's first entry; for example, with PlayIndex 1 the first
						// dropped file plays as soon as it is added and later files are only
						// appended.
						if (index == this.PlayIndex)
						{
							this.Player.PlayAsync(this.Player._liveCollectionEntry[0]);
							return;
						}
					}
					return;
				}
				// Playlist drop: the list is emptied and a new load source is set before the wait
				// page appears, and _isDropped later makes category loads hide the back button.
				this.Player._liveCollectionEntry.Clear();
				this.Player._magCancelToken = new CancellationTokenSource();
				(dropContext.WaitPage = new PleaseWait()).CancelClick += dropContext.OnCancelClick;
				this.Player.AddPage(dropContext.WaitPage);
				this.Player._isDropped = true;
				this.Player.VodTabItem.Visibility = Visibility.Collapsed;
				this.Player.SeriesTabItem.Visibility = Visibility.Collapsed;
				this.Player.FavoriteTabItem.Visibility = Visibility.Collapsed;
				// The load runs on the thread pool and is not awaited, so this method returns
				// before the playlist arrives; a token cancelled before the task starts keeps it
				// from running.
				Task.Run(dropContext.LoadAsync, this.Player._magCancelToken.Token);
			}

			/// <summary>
			/// True only after a subtitle-extension drop; media and playlist drops leave it false.
			/// </summary>
			internal bool IsHandled()
			{
				return this.Handled;
			}

			public LocalPlayer Player;

			public bool Handled;

			public bool CollectionCleared;

			public int PlayIndex;
		}

		private sealed class SubtitleApplyContext
		{
			/// <summary>
			/// Replaces the current subtitle with SubtitlePath, reports the file name and reloads
			/// the track lists; unlike the drop path, it does not check that media is loaded.
			/// </summary>
			internal void ApplySubtitle()
			{
				this.Owner._player.RemoveSubtitle();
				this.Owner._player.AddSubtitle(this.SubtitlePath);
				this.Owner.NotificationMessage = this.Owner._playerContextMenuSubtitle + LocalizedText.alh(-147260569) + this.SubtitlePath.SafeFileName();
				this.Owner.LoadAllTracks();
			}

			public string SubtitlePath;

			public LocalPlayer Owner;
		}

		[StructLayout(LayoutKind.Auto)]
		private struct CategoryOpenStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// The machine runs as an async void method, so a failure goes to
			/// AsyncVoidMethodBuilder.SetException, which raises it on the captured synchronization
			/// context instead of returning it to a caller.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				LocalPlayer localPlayer = this.Owner;
				try
				{
					if (this.Advance(localPlayer))
					{
						return;
					}
				}
				catch (Exception exception)
				{
					this.State = -2;
					this.Context = null;
					this.Builder.SetException(exception);
					return;
				}
				this.State = -2;
				this.Context = null;
				this.Builder.SetResult();
			}

			/// <summary>
			/// State 0 resumes after the logo-cancel delay, 1 after the PIN dialog, 2 after the
			/// load-cancel delay and 3 after the background load; any other value starts with
			/// Start.
			/// </summary>
			private bool Advance(LocalPlayer localPlayer)
			{
				switch (this.State)
				{
				case 0:
					this.ResumeLoad().GetResult();
					// The null check is needed because another path may clear the logo token
					// during the delay; a live source that a newer call put there stays.
					if (localPlayer._logoCancelToken != null && localPlayer._logoCancelToken.IsCancellationRequested)
					{
						localPlayer._logoCancelToken.Dispose();
						localPlayer._logoCancelToken = null;
					}
					return this.CheckPin(localPlayer);
				case 1:
					return this.ApplyPinResult(localPlayer, this.ResumePin().GetResult());
				case 2:
					this.ResumeLoad().GetResult();
					if (localPlayer._magCancelToken != null && localPlayer._magCancelToken.IsCancellationRequested)
					{
						localPlayer._magCancelToken.Dispose();
						localPlayer._magCancelToken = null;
					}
					return this.ShowCategory(localPlayer);
				case 3:
					this.ResumeLoad().GetResult();
					return false;
				default:
					return this.Start(localPlayer);
				}
			}

			/// <summary>
			/// Builds the live load context with Genre as its category id, then cancels a live logo
			/// source, waits 100 ms and disposes it if it is still cancelled.
			/// </summary>
			private bool Start(LocalPlayer localPlayer)
			{
				this.Context = new LocalPlayer.LiveLoadContext();
				this.Context.Owner = this.Owner;
				this.Context.CategoryId = this.Genre;
				if (localPlayer._logoCancelToken != null && !localPlayer._logoCancelToken.IsCancellationRequested)
				{
					localPlayer._logoCancelToken.Cancel(false);
					TaskAwaiter taskAwaiter = Task.Delay(100).GetAwaiter();
					if (this.Suspend(ref taskAwaiter, 0))
					{
						return true;
					}
					taskAwaiter.GetResult();
					if (localPlayer._logoCancelToken != null && localPlayer._logoCancelToken.IsCancellationRequested)
					{
						localPlayer._logoCancelToken.Dispose();
						localPlayer._logoCancelToken = null;
					}
				}
				return this.CheckPin(localPlayer);
			}

			private bool CheckPin(LocalPlayer localPlayer)
			{
				// An empty category id is replaced by a fixed default id, which is also one of the
				// cases that asks for the PIN.
				if (this.Context.CategoryId.IsEmpty())
				{
					this.Context.CategoryId = LocalizedText.alh(-147267255);
				}
				// An active search filter is cleared before the new category is shown.
				if (localPlayer.FilterText.IsNotEmpty())
				{
					localPlayer.SearchBoxClear();
				}
				string parentalControlPin = ConfigMng.ParentalControlPin;
				// The PIN is asked for only when one is configured and either the category is the
				// default one or GenreName contains any of the six keywords, ignoring case; with
				// no PIN set, every category opens directly.
				if (!parentalControlPin.IsNotEmpty() || (!(this.Context.CategoryId == LocalizedText.alh(-147267255)) && this.GenreName.IndexOfAnyArrayInsensitive(new string[] { LocalizedText.alh(-147266932), LocalizedText.alh(-147266922), LocalizedText.alh(-147266907), LocalizedText.alh(-147266897), LocalizedText.alh(-147266885), LocalizedText.alh(-147291781) }) == -1))
				{
					return this.OpenCategory(localPlayer);
				}
				TaskAwaiter<MsgBoxResult> pinAwaiter = PinDialog.Show(parentalControlPin, localPlayer).GetAwaiter();
				if (!pinAwaiter.IsCompleted)
				{
					this.State = 1;
					this.PinAwaiter = pinAwaiter;
					this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter<MsgBoxResult>, LocalPlayer.CategoryOpenStateMachine>(ref pinAwaiter, ref this);
					return true;
				}
				return this.ApplyPinResult(localPlayer, pinAwaiter.GetResult());
			}

			private bool ApplyPinResult(LocalPlayer localPlayer, MsgBoxResult result)
			{
				// Yes opens the category, No shows the PIN error, and any other result stops
				// without a message.
				if (result != MsgBoxResult.Yes)
				{
					if (result == MsgBoxResult.No)
					{
						localPlayer.NotificationMessage = localPlayer._playerPinErrorMessage;
					}
					return false;
				}
				return this.OpenCategory(localPlayer);
			}

			private bool OpenCategory(LocalPlayer localPlayer)
			{
				if (!this.GenreName.IsEmpty())
				{
					localPlayer.NotificationMessage = (localPlayer._playerGenreString + LocalizedText.alh(-147275033) + this.GenreName);
				}
				// A previous load is cancelled, given 100 ms, then disposed before a new source
				// replaces it; a live source that a newer call put there during the delay stays.
				if (localPlayer._magCancelToken != null && !localPlayer._magCancelToken.IsCancellationRequested)
				{
					localPlayer._magCancelToken.Cancel(false);
					TaskAwaiter taskAwaiter = Task.Delay(100).GetAwaiter();
					if (this.Suspend(ref taskAwaiter, 2))
					{
						return true;
					}
					taskAwaiter.GetResult();
					if (localPlayer._magCancelToken != null && localPlayer._magCancelToken.IsCancellationRequested)
					{
						localPlayer._magCancelToken.Dispose();
						localPlayer._magCancelToken = null;
					}
				}
				return this.ShowCategory(localPlayer);
			}

			private bool ShowCategory(LocalPlayer localPlayer)
			{
				// Fresh load and logo sources replace the fields before the wait page appears, and
				// the page's cancel button is wired to the context.
				localPlayer._magCancelToken = new CancellationTokenSource();
				localPlayer._logoCancelToken = new CancellationTokenSource();
				(this.Context.WaitPage = new PleaseWait()).CancelClick += this.Context.OnCancelClick;
				localPlayer.AddPage(this.Context.WaitPage);
				localPlayer._liveCollectionEntry.Clear();
				localPlayer.LiveSourceCollectionView.Refresh();
				// Favorites presence and back-button visibility are read here, before LoadAsync
				// starts on the thread pool.
				this.Context.HasFavorites = (localPlayer._favoriteCollectionEntry.Count > 0);
				this.Context.BackVisibility = (localPlayer._isDropped ? Visibility.Collapsed : Visibility.Visible);
				// Unlike the drop path, the background load is awaited, so the machine completes
				// only after LoadAsync finishes.
				TaskAwaiter taskAwaiter = Task.Run(this.Context.LoadAsync, localPlayer._magCancelToken.Token).GetAwaiter();
				if (this.Suspend(ref taskAwaiter, 3))
				{
					return true;
				}
				taskAwaiter.GetResult();
				return false;
			}

			/// <summary>
			/// Same suspend rule as the VOD machine: store the state and awaiter first, then let
			/// the builder schedule MoveNext.
			/// </summary>
			private bool Suspend(ref TaskAwaiter taskAwaiter, int state)
			{
				if (taskAwaiter.IsCompleted)
				{
					return false;
				}
				this.State = state;
				this.LoadAwaiter = taskAwaiter;
				this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, LocalPlayer.CategoryOpenStateMachine>(ref taskAwaiter, ref this);
				return true;
			}

			private TaskAwaiter ResumeLoad()
			{
				TaskAwaiter taskAwaiter = this.LoadAwaiter;
				this.LoadAwaiter = default(TaskAwaiter);
				this.State = -1;
				return taskAwaiter;
			}

			private TaskAwaiter<MsgBoxResult> ResumePin()
			{
				TaskAwaiter<MsgBoxResult> pinAwaiter = this.PinAwaiter;
				this.PinAwaiter = default(TaskAwaiter<MsgBoxResult>);
				this.State = -1;
				return pinAwaiter;
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}

			public int State;

			public AsyncVoidMethodBuilder Builder;

			public LocalPlayer Owner;

			public string Genre;

			private LocalPlayer.LiveLoadContext Context;

			public string GenreName;

			private TaskAwaiter LoadAwaiter;

			private TaskAwaiter<MsgBoxResult> PinAwaiter;
		}

		[StructLayout(LayoutKind.Auto)]
		private struct LoadingPageStateMachine : IAsyncStateMachine
		{
			void IAsyncStateMachine.MoveNext()
			{
				// Shows a wait page without a cancel button, starts the reload animation, awaits
				// the stream link update and then removes the page; state 0 marks the suspended
				// update.
				int state = this.State;
				LocalPlayer localPlayer = this.Owner;
				try
				{
					TaskAwaiter taskAwaiter;
					if (state != 0)
					{
						PleaseWait pleaseWait = new PleaseWait();
						pleaseWait.CancelButton.Visibility = Visibility.Collapsed;
						this.WaitPage = pleaseWait;
						localPlayer.AddPage(this.WaitPage);
						// A missing storyboard resource is skipped; a found one is cloned, so the
						// shared resource itself is not started.
						Storyboard storyboardResource = localPlayer.GetStoryboardResource<Storyboard>(LocalizedText.alh(-147266667));
						if (storyboardResource != null)
						{
							storyboardResource.Clone().Begin(localPlayer.ReloadPathAcc);
						}
						// The update gets CancellationToken.None, so nothing cancels it, which
						// matches the hidden cancel button.
						taskAwaiter = MagClient.StreamUpdateLink(CancellationToken.None).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							state = (this.State = 0);
							this.Awaiter = taskAwaiter;
							this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, LocalPlayer.LoadingPageStateMachine>(ref taskAwaiter, ref this);
							return;
						}
					}
					else
					{
						taskAwaiter = this.Awaiter;
						this.Awaiter = default(TaskAwaiter);
						state = (this.State = -1);
					}
					taskAwaiter.GetResult();
					// The arcs are stopped before the page is removed.
					this.WaitPage.IsArcsActive = false;
					localPlayer.RemovePage();
				}
				catch (Exception exception)
				{
					this.State = -2;
					this.WaitPage = null;
					this.Builder.SetException(exception);
					return;
				}
				this.State = -2;
				this.WaitPage = null;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}

			public int State;

			public AsyncVoidMethodBuilder Builder;

			public LocalPlayer Owner;

			private PleaseWait WaitPage;

			private TaskAwaiter Awaiter;
		}

		private sealed class SelectedEntryContext
		{
			public M3UEntry Entry;
		}

		private sealed partial class PlaylistHolder
		{
			/// <summary>
			/// Set before ShowPlaylist hands the holder to the UI thread, from either the cache
			/// entries or a fetch.
			/// </summary>
			public PlaylistData Playlist;

			/// <summary>
			/// Entries found in the owner's VOD cache; on a miss the value from TryGetValue is
			/// kept, and the fetch path does not use it.
			/// </summary>
			public List<M3UEntry> Entries;

			/// <summary>
			/// Load context that created this holder.
			/// </summary>
			public LocalPlayer.VodLoadContext Context;
		}
	}
}
