/*
 * Starts playback of a playlist entry in the libmpv-backed player page. PlayAsync first resets the
 * UI, EPG and player state. It then resolves a playable URL: user/password accounts play the
 * entry's trimmed URL, while Stalker accounts ask MagClient for a link, and for most link types it
 * refreshes the link and retries once when the first request returns nothing. With a URL it shows
 * logos, picks the current EPG programme, applies picture settings and loads the stream. A
 * per-call CancellationTokenSource is kept in a shared field and released in finally, where the
 * IsOpeningUrl guard is also cleared.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using libmpv;
using libmpv.Extensions;
using libthemes;
using belreren.Extensions;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using DateTime = System.DateTime;
using File = System.IO.File;

namespace belreren.Pages.VideoPlayer
{
	public partial class LocalPlayer : Page, INotifyPropertyChanged
	{
		/// <summary>
		/// Any call made while an earlier one is still between this guard and the finally block
		/// returns at once without doing anything. The flag is set before the first await and
		/// cleared only in finally, so a failed call still lets the next one run.
		/// </summary>
		public async Task PlayAsync(M3UEntry play)
		{
			if (this.IsOpeningUrl)
			{
				return;
			}

			this.IsRepeatEnabled = false;
			this.IsBuffering = false;
			this.IsOpeningUrl = true;
			this.ItemSubDownload.IsEnabled = false;
			this.AspectMenu.IsEnabled = false;
			this.CropMenu.IsEnabled = false;

			// Event handlers are hooked once per page instance; the IsInstallEvent flag keeps
			// later calls from registering them again.
			if (!this.IsInstallEvent)
			{
				this.InitializeEvent();
				this.IsInstallEvent = true;
			}

			this.LogoImg.Visibility = Visibility.Collapsed;
			this.NotificationsEpgInfo.LogoImage.Visibility = Visibility.Collapsed;
			this.LogoImg.Source = null;
			this.NotificationsEpgInfo.LogoImage.Source = null;
			this.EpgViewInfo.LogoChannelView.Source = null;
			this.EpgViewInfo.LogoChannelView.Visibility = Visibility.Collapsed;
			this.EpgTimeTableView.LogoChannelView.Source = null;
			this.EpgTimeTableView.LogoVisibility = Visibility.Collapsed;
			this.FullChannelName.Text = String.Empty;
			// Called with a null sender so any running recording ends before the source changes.
			this.RecordingStop_Click(null, new RoutedEventArgs());

			if (this._positionUpdate != null && this._positionUpdate.IsEnabled)
			{
				this._positionUpdate.Stop();
			}

			// A playing stream is reset, and the 100 ms pause comes before the demuxer options
			// below are written. When nothing is playing, only the pending EPG notification is
			// dropped.
			if (this._player.IsPlaying)
			{
				this.ResetPlayer();
				await Task.Delay(100);
			}
			else
			{
				this.EpgNotification = null;
			}

			try
			{
				// These are libmpv properties that pass the lavf option to the demuxer. An
				// exception from either call is swallowed, so playback continues even if a
				// property is rejected.
				this._player.Api.SetPropertyString("demuxer-lavf-o-save", "seekable=0");
				this._player.Api.SetPropertyString("demuxer-lavf-o", "seekable=0");
			}
			catch { }

			// The previous entry is cloned before CurrentEntry is replaced below. RecallEntry is
			// null when nothing was playing.
			this.RecallEntry = this.CurrentEntry?.Clone();

			CancellationTokenSource playCancelToken = null;
			try
			{
				if (play != null && play.Url.IsNotEmpty())
				{
					bool isArchived = play.UrlType == UrlTypeEnum.TvArchive;

					// A catch-up entry leaves CurrentEntry as the channel already being watched.
					// Any other entry becomes the new CurrentEntry.
					if (!isArchived)
					{
						this.CurrentEntry = play.Clone();
					}

					// Any request still running from an earlier call is cancelled before its token
					// is disposed and replaced; that call may release it itself during the delay.
					if (this._playCancelToken != null)
					{
						if (!this._playCancelToken.IsCancellationRequested)
						{
							this._playCancelToken.Cancel(false);
							await Task.Delay(100);
						}

						this._playCancelToken?.Dispose();
					}

					// The token is stored in both the field and a local. finally then compares
					// them to dispose only the token this call created.
					this._playCancelToken = playCancelToken = new();
					PlayEntry playEntry = null;
					string url = null;

					switch (this.AccountType)
					{
						case PortalType.UserPass when play.UrlType != UrlTypeEnum.Clipboard:
						{
							// PortalClient built the entry's link (BuildUrl) when it listed it.
							url = play.Url.TrimFast();
							break;
						}
						case PortalType.UserPass:
						default:
						{
							url = play.Url.TrimFast();
							break;
						}
						// Each Stalker branch fills url, and sometimes playEntry. When every link
						// request returns null, url stays null and the load block at the
						// IsNotEmpty check is skipped, so nothing plays.
						case PortalType.Stalker: /*stalker portal*/
						{
							if (isArchived)
							{
								playEntry = await MagClient.GetStreamTvArchiveLink(UrlTypeEnum.TvArchive, play.Url, string.Empty, play.Id, play.Protocol, this._playCancelToken.Token);

								if (playEntry == null)
								{
									await MagClient.StreamUpdateLink(this._playCancelToken.Token);
									playEntry = await MagClient.GetStreamTvArchiveLink(UrlTypeEnum.TvArchive, play.Url, string.Empty, play.Id, play.Protocol, this._playCancelToken.Token);
								}

								if (playEntry != null)
								{
									url = playEntry.Link;
								}
							}
							else
							{
								switch (play.UrlType)
								{
									// Live channels with a temporary-link flag, or whose command
									// contains any of the three markers, request an ffmpeg link.
									// After the refresh and retry, they fall back to the URL taken
									// from the raw command.
									case UrlTypeEnum.Live when play.UseHttpTmpLink != 0 || play.Url.IndexOfAnyArray(new string[] { "is_tmp_ffmpeg_url_used=", "ffmpeg_burl=", "deflect" }) != -1:
									{
										playEntry = await MagClient.GetStreamLink(UrlTypeEnum.Live, play.Url, "ffmpeg", play.Id, play.Protocol, this._playCancelToken.Token);

										if (playEntry != null)
										{
											url = playEntry.Link;
											break;
										}

										await MagClient.StreamUpdateLink(this._playCancelToken.Token);
										playEntry = await MagClient.GetStreamLink(UrlTypeEnum.Live, play.Url, "ffmpeg", play.Id, play.Protocol, this._playCancelToken.Token);
										url = playEntry != null ? playEntry.Link : MagClient.GetUrlFromCommand(play.Url);

										break;
									}
									// Plain live channels take their URL straight from the
									// command. playEntry is created only when the EPG list has at
									// least one programme, so it stays null otherwise.
									case UrlTypeEnum.Live:
									{
										url = MagClient.GetUrlFromCommand(play.Url);
										var epg = await MagClient.GetEpgInfo(play.Id, this._playCancelToken.Token);

										if (epg != null && epg.Count > 0)
										{
											playEntry = new PlayEntry(url, epg);
										}

										break;
									}
									// VOD with a non-http command and a protocol not starting with
									// "ffmpeg" requests a link, then refreshes and retries once.
									// Unlike live, there is no command fallback here, so two null
									// replies leave url null. VOD with an http URL goes to the
									// default case.
									case UrlTypeEnum.Vod when !play.Url.IsHttp():
									{
										if (!play.Protocol.StartsWithQuick("ffmpeg"))
										{
											playEntry = await MagClient.GetFilmOrSeriesLink(UrlTypeEnum.Vod, play.Url, play.GenreId, play.Id, play.Protocol, this._playCancelToken.Token);

											if (playEntry != null)
											{
												url = playEntry.Link;
												break;
											}

											await MagClient.StreamUpdateLink(this._playCancelToken.Token);
											playEntry = await MagClient.GetFilmOrSeriesLink(UrlTypeEnum.Vod, play.Url, play.GenreId, play.Id, play.Protocol, this._playCancelToken.Token);

											if (playEntry != null)
											{
												url = playEntry.Link;
											}

											break;
										}

										url = MagClient.GetUrlFromCommand(play.Url);
										break;
									}
									case UrlTypeEnum.Series when !play.Url.IsHttp():
									{
										if (!play.Protocol.StartsWithQuick("ffmpeg"))
										{
											// Series passes play.Id where VOD passes GenreId.
											playEntry = await MagClient.GetFilmOrSeriesLink(UrlTypeEnum.Series, play.Url, play.Id, play.Id, play.Protocol, this._playCancelToken.Token);

											if (playEntry != null)
											{
												url = playEntry.Link;
												break;
											}

											await MagClient.StreamUpdateLink(this._playCancelToken.Token);
											playEntry = await MagClient.GetFilmOrSeriesLink(UrlTypeEnum.Series, play.Url, play.Id, play.Id, play.Protocol, this._playCancelToken.Token);

											if (playEntry != null)
											{
												url = playEntry.Link;
											}

											break;
										}

										url = MagClient.GetUrlFromCommand(play.Url);
										break;
									}
									default:
									{
										url = MagClient.GetUrlFromCommand(play.Url);
										break;
									}
								}
							}

							break;
						}
					}

					this._epgItemTemp = null;

					if (this.EpgListItems != null)
					{
						if (this.EpgListItems.Count > 0)
						{
							this.EpgListItems.Clear();
						}
					}

					// The timetable is kept for catch-up entries because its SelectedEpgData names
					// the day that the archive lookup below searches.
					if (this.EpgTimeTableView.EpgData.Count > 0 && !isArchived)
					{
						this.EpgTimeTableView.EpgData.Clear();
						this.EpgTimeTableView.SelectedEpgData = String.Empty;
						this.EpgTimeTableView.YesterdayVisibility = Visibility.Collapsed;
						this.EpgTimeTableView.AfterYesterdayVisibility = Visibility.Collapsed;
						this.EpgTimeTableView.OldYesterdayVisibility = Visibility.Collapsed;
					}

					if (url.IsNotEmpty())
					{
						if (!this.ItemCopyToClipboard.IsEnabled)
						{
							this.ItemCopyToClipboard.IsEnabled = true;
						}

						this.NotificationMessage = this._progressBarLoadingString;
						this.MediaLoadedVisibility = Visibility.Visible;
						this.ToggleIsPlaying = true;
						this.IsBuffering = true;

						if (this.IsLogoEnabled)
						{
							this.LogoImg.Visibility = Visibility.Visible;

							if (play.Logo == null)
							{
								play.Logo = await play.LogoUrl.DownloadRemoteImageAsync(this._stbUserAgent, this._playCancelToken.Token, 3000) ?? this._notAvailableBitmapLogo;
							}

							this.LogoImg.Source = play.Logo;
							this.NotificationsEpgInfo.LogoImage.Source = play.Logo;
							this.NotificationsEpgInfo.LogoImage.Visibility = Visibility.Visible;
							this.EpgViewInfo.LogoChannelView.Source = play.Logo;
							this.EpgViewInfo.LogoChannelView.Visibility = Visibility.Visible;
							this.EpgTimeTableView.LogoChannelView.Source = play.Logo;
							this.EpgTimeTableView.LogoVisibility = Visibility.Visible;
						}

						// The shown programme is chosen in order: the archive match, then the
						// programme covering now, then the first listed one. Example: at now=1000
						// with items 900–960 and 960–1100, the second is picked, and at exactly
						// 960 the start test still selects it.
						if (play.UrlType == UrlTypeEnum.Live || isArchived)
						{
							if (playEntry?.Epg != null && playEntry.Epg.Count > 0)
							{
								// For catch-up, the programme is found by matching its stop
								// timestamp against the cached list of the day shown in the timetable.
								if (isArchived && this._epgDictionary.TryGetValue(play.Id, out var cachedEpg))
								{
									var programme = cachedEpg.Value.TryGetValue(this.EpgTimeTableView.SelectedEpgData, out var day) ? day?.FirstOrDefaultEnumerable(item => item.Timestamp() == play.StopTimeTimestamp) : null;

									if (programme != null)
									{
										this._epgItemTemp = new MagEpgItem() { name = programme.name, descr = programme.descr, t_time = programme.t_time, t_time_to = programme.t_time_to, time = programme.time, time_to = programme.time_to };
									}
								}

								if (this._epgItemTemp == null)
								{
									long nowtimestamp = UnixtimeExtensions.UnixTimestamp();
									this._epgItemTemp = playEntry.EpgFirstOrDefault(item => item.start_timestamp <= nowtimestamp && item.stop_timestamp > nowtimestamp);

									if (this._epgItemTemp == null)
									{
										this._epgItemTemp = playEntry.Epg[0];
									}
								}

								this.EpgListItems.ReplaceRange(playEntry.Epg);
							}
							else if (this.AccountType == PortalType.UserPass)
							{
								// This runs only for user/password accounts when the resolved
								// entry carried no EPG. Each listing is added through AddEpgItem,
								// and the first resulting item becomes the current programme.
								var epgdata = await PortalClient.GetInstance().LoadEpgAsync(play.Id, CancellationToken.None);

								if (epgdata?.epg_listings != null && epgdata.epg_listings.Count > 0)
								{
									this.EpgListItems.Clear();
									epgdata.epg_listings.ForEachEnumerable(this.AddEpgItem, this._playCancelToken.Token);

									if (this.EpgListItems.Count > 0)
									{
										this._epgItemTemp = this.EpgListItems[0];
									}
								}
							}
						}
						else if (play.UrlType != UrlTypeEnum.Clipboard && play.Id.IsNotEmpty())
						{
							this._epgItemTemp = new() { name = play.Title, descr = play.Description };
							this.EpgListItems.Replace(this._epgItemTemp);
						}

						// Picture settings are copied from the sliders and crop is cleared before
						// Load, so the new file starts with them.
						this._player.Volume = this.VolumePlayer;
						this._player.Contrast = (int)this.ContrastSlider.Value;
						this._player.Brightness = (int)this.BrightnessSlider.Value;
						this._player.Saturation = (int)this.SaturationSlider.Value;
						this._player.Hue = (int)this.HueSlider.Value;
						this._player.CropVideo = String.Empty;
						this.VideoCropMenu(String.Empty);

						if (this.HttpProxy.IsHttp())
						{
							this._player.HttpProxy = this.HttpProxy;
						}

						this.FullChannelName.Text = play.Title;
						// Clipboard entries load with an empty media title, though the channel
						// name label still shows their title.
						string mediaTitle = play.UrlType != UrlTypeEnum.Clipboard ? play.Title : String.Empty;
						this._player.Load(url, mediaTitle, true);

						if (!String.IsNullOrEmpty(play.UserAgent))
						{
							this._player.FileLocalOptions("user-agent", play.UserAgent);
						}

						this._player.Resume();

						if (this._videoZoom != 0)
						{
							this._videoZoom = 0;
							this._player.VideoZoom = this._videoZoom;
						}

						if (play.UrlType == UrlTypeEnum.Live && this.AccountType == PortalType.Stalker && !isArchived)
						{
							this.UpdateEpgTimeTable(play, CancellationToken.None);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A failure anywhere during resolution or loading stops the player and is logged
				// in full. The message shown is rewrapped: when it exceeds 70 characters, it is
				// split at the space position IndexOfQuick returns within the first 70. Example: a
				// 90-character message with a space at 9 becomes characters 0–8, a newline, then
				// characters 10–89.
				this._player.Stop();
				this.IsBuffering = false;
				string errMessage = ex.Message.TrimFast();
				AppSettings.Log.Write($"Error PlayFromUrl -> {errMessage}");

				if (errMessage.Length > 70)
				{
					var spaceIndex = errMessage.Substring(0, 70).IndexOfQuick(' ');

					if (spaceIndex != -1)
					{
						errMessage = String.Format("{0}{1}{2}", errMessage.Substring(0, spaceIndex), Environment.NewLine, errMessage.Substring(spaceIndex + 1, errMessage.Length - (spaceIndex + 1)));
					}
				}

				this.NotificationMessage = errMessage;
			}
			finally
			{
				// This call's own token is disposed and nulled on every exit, and the next call then
				// sees null and skips the cancel step; a newer call's token is left to that call.
				if (this._playCancelToken != null && this._playCancelToken == playCancelToken)
				{
					this._playCancelToken.Dispose();
					this._playCancelToken = null;
				}

				// The guard is cleared last, after token cleanup, so a new call never sees this
				// call's token.
				this.IsOpeningUrl = false;
			}
		}
	}
}
