/*
 * Loads a playlist entry into the page's media player. It resets the page and any earlier
 * playback, works out a playable stream URL, applies network and picture settings, starts
 * playback, and then fills in the logo and programme guide. The URL path depends on whether a
 * portal URL is set, the account kind and the entry's URL type. Portal paths resolve a link
 * through PlayEntryResolver; when that returns null, they do a handshake for a new token and retry
 * once. Each load with a usable URL stores its own CancellationTokenSource in playbackCts, and a
 * later such load cancels it.
 */
namespace App.Player
{
	using libmpv.Extensions;
	using belreren.M3U;
	using belreren.M3U.Models;
	using belreren.M3U.Xtream.Entities;
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using ErrorLog = AppConfig.ErrorLog;
	using PlayerSettings = AppConfig.PlayerSettings;

	public sealed partial class PlayerPage : Page, INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// Being async void, callers cannot await it, and while it awaits another call can start.
		/// Failures other than cancellation are shown through NotificationMessage rather than
		/// thrown.
		/// </summary>
		public async void LoadEntry(M3UEntry sourceEntry)
		{
			// A closing page is left untouched, and because this return comes before the try, the
			// loading state is not changed.
			if (IsClosing())
			{
				return;
			}

			IsBuffering = false;

			SetLoading(true);

			SnapshotMenu.IsEnabled = false;
			// A flag makes sure the handlers are attached once per page, so repeated loads do not
			// add the same handler again and run it twice per event.
			if (!IsMediaEventsHooked())
			{
				mediaPlayer.MediaPaused += OnMediaPaused;
				mediaPlayer.MediaResumed += OnMediaResumed;
				mediaPlayer.MediaLoaded += OnMediaLoaded;
				mediaPlayer.MediaError += OnMediaError;
				mediaPlayer.MediaFinished += OnMediaFinished;
				mediaPlayer.MediaUnloaded += OnMediaUnloaded;
				mediaPlayer.MediaTracksChanged += OnMediaTracksChanged;

				SetMediaEventsHooked(true);
			}

			// Logos from the previous entry are hidden and released up front; they are shown again
			// only if the new entry's logo is loaded below.
			CoverImage.Visibility = Visibility.Collapsed;
			OverlayPanel.LogoImage.Visibility = Visibility.Collapsed;
			CoverImage.Source = null;
			OverlayPanel.LogoImage.Source = null;
			InfoPanel.ChannelLogo.Source = null;
			InfoPanel.ChannelLogo.Visibility = Visibility.Collapsed;

			// Resetting the current entry and repeat mode here means an empty entry or a failed
			// resolve leaves nothing of the previous item behind.
			SetRepeatMode(RepeatMode2.Nothing);
			SetCurrentEntry(null);
			StopRecording(null, new RoutedEventArgs());

			if (idleTimer != null && idleTimer.IsEnabled)
			{
				idleTimer.Stop();
			}

			// Only the not-playing path clears EpgNotification; a playing stream is instead
			// stopped and unloaded, followed by a 100 ms delay.
			if (mediaPlayer.IsPlaying)
			{
				mediaPlayer.Stop();
				UnloadMedia();

				await Task.Delay(100);
			}

			else
			{
				EpgNotification = null;
			}

			try
			{
				// Failures setting these two player properties are swallowed, so loading continues
				// without them.
				mediaPlayer.Api.SetPropertyString(ResourceStrings.Get(1330215944), ResourceStrings.Get(1330215938));
				mediaPlayer.Api.SetPropertyString(ResourceStrings.Get(1330215989), ResourceStrings.Get(1330215938));
			}

			catch
			{
			}

			CancellationTokenSource loadCts = null;
			try
			{
				// With a null entry or empty URL nothing below runs, so a call with null just
				// stops and clears the page.
				if (sourceEntry != null && StringExtensions.Any(sourceEntry.Url))
				{
					SetCurrentEntry(sourceEntry);
					// Each load gets a fresh token source; the previous load is cancelled and its
					// source disposed first, so an earlier load stops and its tokens are not reused.
					if (playbackCts != null)
					{
						playbackCts.Cancel();
						playbackCts.Dispose();
						playbackCts = null;
					}

					playbackCts = loadCts = new CancellationTokenSource();

					PlayEntry resolvedEntry = null;
					string streamUrl = null;

					// Without a portal URL, the stream is built from the Xtream credentials when
					// accountKind is 'X', or is otherwise the trimmed entry URL; for Xtream live
					// entries, a resource string is passed instead of the entry Id.
					if (StringExtensions.IsNullOrEmpty(GetPortalUrl()))
					{
						if (accountKind == 'X')
						{
							streamUrl = StreamUrlResolver.BuildXtreamUrl(GetXtreamHost(), GetXtreamUsername(), GetXtreamPassword(), GetXtreamExtension(), sourceEntry.Url, sourceEntry.UrlType, sourceEntry.StreamType, sourceEntry.UrlType == UrlTypeEnum.Live ? ResourceStrings.Get(1330215983) : sourceEntry.Id, ResourceStrings.Get(1330215968));
						}

						else
						{
							streamUrl = StringExtensions.SafeTrim(sourceEntry.Url);
						}
					}

					else if (sourceEntry.UrlType == UrlTypeEnum.Live)
					{
						if (GetPortalToken() == null)
						{
							SetPortalToken(StringExtensions.Empty);
						}

						// A live portal entry uses a temporary link when its flag is non-zero or
						// its URL contains any of three resource strings.
						var useTmpLink = sourceEntry.UseHttpTmpLink != 0;

						if (!useTmpLink)
						{
							useTmpLink = StringExtensions.IndexOfAnyArray(sourceEntry.Url, new [] { ResourceStrings.Get(1330216027), ResourceStrings.Get(1330216011), ResourceStrings.Get(1330216059) }) != -1;
						}

						if (useTmpLink)
						{
							resolvedEntry = await PlayEntryResolver.ResolvePlayEntryAsync(UrlTypeEnum.Live, GetPortalUrl(), sourceEntry.Url, ResourceStrings.Get(1330209825), sourceEntry.Id, GetPortalToken(), playbackCts.Token);
							if (resolvedEntry != null)
							{
								streamUrl = resolvedEntry.Link;
								SetPortalToken(resolvedEntry.Token);
							}

							else
							{
								// Before the handshake retry, the token source is replaced and
								// loadCts is updated with it, so the ownership check at the end
								// still matches this load.
								if (playbackCts != null)
								{
									playbackCts.Dispose();
									playbackCts = null;
								}

								playbackCts = loadCts = new CancellationTokenSource();

								var authToken = await PlayEntryResolver.HandshakeAsync(GetPortalUrl(), playbackCts.Token);
								SetPortalToken(authToken);

								resolvedEntry = await PlayEntryResolver.ResolvePlayEntryAsync(UrlTypeEnum.Live, GetPortalUrl(), sourceEntry.Url, ResourceStrings.Get(1330209825), sourceEntry.Id, GetPortalToken(), playbackCts.Token);
								if (resolvedEntry != null)
								{
									streamUrl = resolvedEntry.Link;
									SetPortalToken(resolvedEntry.Token);
								}

								else
								{
									// If the retry also returns null, the live path still falls
									// back to the normalized entry URL.
									streamUrl = NormalizeStreamUrl(sourceEntry.Url);
								}
							}
						}

						else
						{
							// Direct live links need no resolving. The guide is fetched separately
							// and wrapped in a PlayEntry only when it has items, so the guide step
							// below can read it.
							streamUrl = NormalizeStreamUrl(sourceEntry.Url);
							var epgItems = await PlayEntryResolver.GetEpgAsync(GetPortalUrl(), GetPortalToken(), sourceEntry.Id, playbackCts.Token);

							if (epgItems != null && epgItems.Count > 0)
							{
								resolvedEntry = new PlayEntry(GetPortalToken(), streamUrl, epgItems);
							}
						}
					}

					else if (sourceEntry.UrlType == UrlTypeEnum.Vod && !StringExtensions.IsHttp(sourceEntry.Url))
					{
						// Non-HTTP VOD references get one handshake retry. Unlike the live path
						// there is no fallback, so two null results leave streamUrl null and
						// nothing is played.
						resolvedEntry = await PlayEntryResolver.ResolvePlayEntryAsync(UrlTypeEnum.Vod, GetPortalUrl(), sourceEntry.Url, ResourceStrings.Get(1330209825), sourceEntry.Id, GetPortalToken(), playbackCts.Token);
						if (resolvedEntry != null)
						{
							streamUrl = resolvedEntry.Link;
							SetPortalToken(resolvedEntry.Token);
						}

						else
						{
							var authToken = await PlayEntryResolver.HandshakeAsync(GetPortalUrl(), playbackCts.Token);
							SetPortalToken(authToken);

							resolvedEntry = await PlayEntryResolver.ResolvePlayEntryAsync(UrlTypeEnum.Vod, GetPortalUrl(), sourceEntry.Url, ResourceStrings.Get(1330209825), sourceEntry.Id, GetPortalToken(), playbackCts.Token);
							if (resolvedEntry != null)
							{
								streamUrl = resolvedEntry.Link;
								SetPortalToken(resolvedEntry.Token);
							}
						}
					}

					else if (sourceEntry.UrlType == UrlTypeEnum.Series && !StringExtensions.IsHttp(sourceEntry.Url))
					{
						// Series resolution passes the entry Id in both id positions and otherwise
						// follows the VOD pattern.
						resolvedEntry = await PlayEntryResolver.ResolvePlayEntryAsync(UrlTypeEnum.Series, GetPortalUrl(), sourceEntry.Url, sourceEntry.Id, sourceEntry.Id, GetPortalToken(), playbackCts.Token);
						if (resolvedEntry != null)
						{
							streamUrl = resolvedEntry.Link;
							SetPortalToken(resolvedEntry.Token);
						}

						else
						{
							var authToken = await PlayEntryResolver.HandshakeAsync(GetPortalUrl(), playbackCts.Token);
							SetPortalToken(authToken);

							resolvedEntry = await PlayEntryResolver.ResolvePlayEntryAsync(UrlTypeEnum.Series, GetPortalUrl(), sourceEntry.Url, sourceEntry.Id, sourceEntry.Id, GetPortalToken(), playbackCts.Token);
							if (resolvedEntry != null)
							{
								streamUrl = resolvedEntry.Link;
								SetPortalToken(resolvedEntry.Token);
							}
						}
					}

					else
					{
						// HTTP VOD and series URLs, and every other URL type, are played directly
						// after normalizing.
						streamUrl = NormalizeStreamUrl(sourceEntry.Url);
					}

					// Guide state is cleared whether or not a stream URL was found.
					currentEpgItem = null;
					EpgListItems?.Clear();

					if (!StringExtensions.IsNullOrEmpty(streamUrl))
					{
						if (!ControlPanel.IsEnabled)
						{
							ControlPanel.IsEnabled = true;
						}

						// Header fields, referrer and proxy are applied only when usable;
						// otherwise this method leaves the player's existing value in place.
						var headerFields = StringExtensions.SafeTrim(PlayerSettings.Instance.HeaderFields, ',', ' ');
						if (StringExtensions.Any(headerFields))
						{
							mediaPlayer.HeaderFields = headerFields;
						}

						var referrer = StringExtensions.SafeTrim(PlayerSettings.Instance.Referrer);
						if (StringExtensions.Any(referrer))
						{
							mediaPlayer.Referrer = referrer;
						}

						string userAgent;
						// The user agent comes from the custom value, then the saved setting, then
						// a built-in default that is also written back to the settings.
						if (useCustomUserAgent && StringExtensions.Any(customUserAgent))
						{
							userAgent = customUserAgent;
						}

						else
						{
							userAgent = StringExtensions.SafeTrim(PlayerSettings.Instance.PlayerUserAgent);
							if (StringExtensions.IsNullOrEmpty(userAgent))
							{
								userAgent = ResourceStrings.Get(1330216046);
								PlayerSettings.Instance.PlayerUserAgent = userAgent;
							}
						}

						mediaPlayer.UserAgent = userAgent;

						mediaPlayer.NetworkTimeout = PlayerSettings.Instance.NetworkTimeout;

						var httpProxy = StringExtensions.SafeTrim(PlayerSettings.Instance.HttpProxy);
						if (StringExtensions.IsHttp(httpProxy))
						{
							mediaPlayer.HttpProxy = httpProxy;
						}

						// Volume and picture values are taken from the page's current controls,
						// truncated to whole numbers, so each new stream starts with them.
						mediaPlayer.Volume = (int)VolumePlayer;
						mediaPlayer.Contrast = (long)ContrastSlider.Value;
						mediaPlayer.Brightness = (long)BrightnessSlider.Value;
						mediaPlayer.Saturation = (long)SaturationSlider.Value;
						mediaPlayer.Hue = (long)HueSlider.Value;
						try
						{
							// 0 selects no repeat, 1 repeat once, and any other value, such as 2
							// or -1, repeat always. The mode is set before the icon lookup, so if
							// a lookup fails and is caught here, the mode is kept.
							switch (PlayerSettings.Instance.RepeatMode)
							{
								case 0:
									SetRepeatMode(RepeatMode2.Nothing);
									RepeatIcon.Data = GetThemeResource<Geometry>(ResourceStrings.Get(1330216084));

									break;

								case 1:
									SetRepeatMode(RepeatMode2.Once);
									RepeatIcon.Data = GetThemeResource<Geometry>(ResourceStrings.Get(1330216067));

									break;

								default:
									SetRepeatMode(RepeatMode2.Always);
									RepeatIcon.Data = GetThemeResource<Geometry>(ResourceStrings.Get(1330216106));

									break;
							}
						}

						catch
						{
						}

						// Playback starts before the logo and guide are fetched, so waiting on
						// those does not hold back the stream.
						mediaPlayer.Load(streamUrl, sourceEntry.Title, true);
						mediaPlayer.Resume();

						TitleText.Text = sourceEntry.Title;

						NotificationMessage = ResourceStrings.Get(1330214414);
						MediaLoadedVisibility = Visibility.Visible;
						ToggleIsPlaying = true;
						IsBuffering = true;

						if (ShouldShowLogo())
						{
							CoverImage.Visibility = Visibility.Visible;

							// The logo is awaited with this load's token, and one image source is
							// shared by the cover, overlay and info panel.
							CoverImage.Source = await ImageLoader.LoadAsync(sourceEntry.LogoUrl, customUserAgent, playbackCts.Token);

							OverlayPanel.LogoImage.Source = CoverImage.Source;
							OverlayPanel.LogoImage.Visibility = Visibility.Visible;

							InfoPanel.ChannelLogo.Source = CoverImage.Source;
							InfoPanel.ChannelLogo.Visibility = Visibility.Visible;
						}

						if (sourceEntry.UrlType == UrlTypeEnum.Live)
						{
							if (resolvedEntry?.Epg != null && resolvedEntry.Epg.Count > 0)
							{
								var now = StringExtensions.CurrentUnixTimestamp();
								// The current programme is the first whose start and stop bracket
								// now, inclusive at both ends. With items 900–950 and 950–1100 and
								// now at 950, the first item matches. If none brackets now, the
								// first item is used.
								currentEpgItem = resolvedEntry.EpgFirstOrDefault(item => item.StartTimestamp <= now && now <= item.StopTimestamp);
								if (currentEpgItem == null)
								{
									currentEpgItem = resolvedEntry.Epg[0];
								}

								EpgListItems = new ObservableCollection<MagEpgItem>(resolvedEntry.Epg);
							}

							else if (accountKind == 'X')
							{
								// For Xtream accounts with no guide from resolving, listings are
								// added through AddXtreamEpgListing into a fresh collection, and
								// the first item present after the call becomes current.
								var listings = await StreamUrlResolver.GetEpgListingsAsync(GetXtreamHost(), GetXtreamUsername(), GetXtreamPassword(), GetXtreamExtension(), sourceEntry.Id, playbackCts.Token);

								if (listings != null)
								{
									EpgListItems = new ObservableCollection<MagEpgItem>();
									AsyncEnumerableExtensions.ForEachEnumerable(listings, AddXtreamEpgListing, playbackCts.Token);

									if (EpgListItems != null && EpgListItems.Count > 0)
									{
										currentEpgItem = EpgListItems[0];
									}
								}
							}
						}

						else if (StringExtensions.Any(sourceEntry.Id))
						{
							// Non-live entries with an Id get a one-item guide built from the
							// entry's title and description.
							currentEpgItem = new MagEpgItem()
							{
								name = sourceEntry.Title,
								descr = sourceEntry.Description
							};

							EpgListItems = new ObservableCollection<MagEpgItem>(new [] { currentEpgItem });
						}
					}

					// The token source is released after a successful pass, unless a newer load
					// owns it; after an exception it stays until the next load disposes it.
					if (playbackCts != null && playbackCts == loadCts)
					{
						playbackCts.Dispose();
						playbackCts = null;
					}
				}
			}

			catch (OperationCanceledException)
			{
				// A newer load cancelled this one and owns the player now.
			}

			catch (Exception ex)
			{
				// Any other failure stops playback, logs the full trimmed message and shows a
				// shortened form of it.
				mediaPlayer.Stop();
				IsBuffering = false;

				var message = StringExtensions.SafeTrim(ex.Message);
				ErrorLog.Write(ResourceStrings.Get(1330216145) + message);

				// A message over 70 characters has its first space within the first 70 replaced by
				// a resource string. For a 100-character message with its first space at index 12,
				// characters 0–11, that string, then characters 13–99 are joined. With no space in
				// that range, the message is kept whole.
				if (message.Length > 70)
				{
					var truncated = StringExtensions.UnsafeSubstring(message, 0, 70);
					var spaceIndex = truncated.IndexOf(' ');
					if (spaceIndex != -1)
					{
						message = StringExtensions.UnsafeSubstring(message, 0, spaceIndex) + ResourceStrings.Get(1330214808) + StringExtensions.UnsafeSubstring(message, spaceIndex + 1, message.Length - (spaceIndex + 1));
					}
				}

				NotificationMessage = message;
			}

			finally
			{
				// Loading is cleared on every path through the try, cancellation included.
				SetLoading(false);
			}
		}
	}
}
