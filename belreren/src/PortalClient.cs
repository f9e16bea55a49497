/*
 * Loads playlists, channel, VOD and series lists and EPG data from a username/password portal over
 * HTTP, and builds stream URLs for them. LoadPlaylistAsync must run first: it sets Url, Username,
 * Password and baseUrl, and every later loader returns null or an empty PlaylistData while Url is
 * empty. All JSON requests go through RequestJsonAsync, which applies the user agent, referer,
 * proxy, headers and cookies held on this instance. Each list loader creates its own state object
 * and passes that object's AddEntry or AddSeason method to ForEachEnumerable to fill it, then
 * wraps the result in a PlaylistData of PortalType.UserPass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using libmpv;
using libmpv.Collections;
using libmpv.Extensions;
using libmpv.HttpWeb;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream;
using belreren.M3U.Xtream.Entities;

public sealed partial class PortalClient : IPortalClient
{
	/// <summary>
	/// Shared instance created lazily by the first GetInstance call; later calls return the same
	/// object.
	/// </summary>
	private static IPortalClient instance;
	public static IPortalClient GetInstance()
	{
		return instance ?? (instance = new PortalClient());
	}

	/// <summary>
	/// Scheme, host and port of the last URL given to LoadPlaylistAsync, with a trailing slash. It
	/// is sent as the Referer on every request.
	/// </summary>
	private string baseUrl;
	private string userAgent = "";
	/// <summary>
	/// Parsed form of Headers. The Headers setter rebuilds it completely each time.
	/// </summary>
	private ISafeDictionary<string, string> headerValues = new SafeDictionary<string, string>();
	/// <summary>
	/// Cookies sent with every request. LoadCookies replaces this list.
	/// </summary>
	private List<Cookie> cookies = new List<Cookie>();
	private string headers;

	/// <summary>
	/// POST is used only when parameters are also supplied; see RequestJsonAsync.
	/// </summary>
	public HttpRequestMethods RequestMethod { get; set; } = HttpRequestMethods.POST;

	/// <summary>
	/// Starts as the URL given to LoadPlaylistAsync, but may be replaced by the server address the
	/// portal reports. BuildUrl and the loaders use this value.
	/// </summary>
	public string Url { get; private set; }

	public string Username { get; private set; }

	public string Password { get; private set; }

	public string HttpProxy { get; set; }

	public string Headers
	{
		get { return headers; }
		set
		{
			// Clearing first means old headers never survive, and setting blank text leaves no
			// custom headers at all.
			if (headerValues.Count > 0) headerValues.Clear();
			headers = value.TrimFast();
			if (!headers.IsEmpty())
			{
				var parsedHeaders = headers.ParseHttpHeaders();
				if (parsedHeaders.Count > 0) headerValues.AddRange(parsedHeaders);
			}
		}
	}

	public string UserAgent
	{
		get { return userAgent; }
		set
		{
			// Line endings are normalised to LF, so "A\r\nB\rC" becomes "A\nB\nC". A null or empty
			// value is stored as "".
			userAgent = value.IsNotEmpty() ? value.FastReplace("\r\n", "\n").FastReplace("\r", "\n") : "";
		}
	}

	public void LoadCookies(string url, string cookieHeader)
	{
		try
		{
			// Earlier cookies are dropped first, so a blank header or a parse failure leaves no
			// cookies.
			if (cookies.Count > 0) cookies.Clear();
			var header = cookieHeader.TrimFast();
			if (!header.IsEmpty())
			{
				// "Set-Cookie: " prefixes are stripped, and the cookies are bound to the host of
				// url. An invalid url throws in the Uri constructor and ends up in the catch
				// below.
				var parsedCookies = header.FastReplace("Set-Cookie: ", string.Empty).TrimFast().GetHttpCookiesFromHeader(new Uri(url).Host);
				if (parsedCookies.Count > 0) cookies = parsedCookies;
			}
		}
		catch
		{
			if (cookies.Count > 0) cookies.Clear();
		}
	}

	public async Task<PlaylistData> LoadPlaylistAsync(string url, string urlSuffix, string username, string password, CancellationToken token)
	{
		// An empty URL gives an empty PlaylistData rather than null.
		if (url.IsEmpty()) return new PlaylistData(null, null, null, null, null, PortalType.UserPass, null, null);
		PlaylistData playlist = null;
		try
		{
			// These are set before any request because the player API and category loaders read
			// them.
			Url = url;
			Username = username;
			Password = password;
			var uri = new Uri(url);
			// The port is always written out, so a URL with no port still gets the scheme default,
			// such as 80 for http.
			baseUrl = string.Concat(uri.Scheme, "://", uri.Host, ":", uri.Port, "/");
			MagUserInfo userInfo = null;
			var playerApi = await GetPlayerApiAsync(token);
			if (playerApi != null)
			{
				if (playerApi.user_info != null) userInfo = new MagUserInfo
				{
					status = playerApi.user_info.status,
					active_cons = playerApi.user_info.active_cons,
					max_connections = playerApi.user_info.max_connections,
					exp_date = playerApi.user_info.exp_date,
					username = playerApi.user_info.username,
					password = playerApi.user_info.password
				};
				// When the portal reports a server address, Url is rebuilt from the original
				// scheme, that address and the reported port if one is given. urlSuffix is then
				// appended, so later requests and BuildUrl target the reported server.
				if (playerApi.server_info != null && !playerApi.server_info.url.IsEmpty())
				{
					Url = !playerApi.server_info.port.IsEmpty() ? StringExtensions.FastConcat(new[] { uri.Scheme, "://", playerApi.server_info.url, ":", playerApi.server_info.port }) : StringExtensions.FastConcat(new[] { uri.Scheme, "://", playerApi.server_info.url });
					if (urlSuffix.IsNotEmpty()) Url = string.Concat(Url, urlSuffix);
				}
			}
			// Live categories decide success. If they are null, playlist stays null and null is
			// returned, unlike the empty object returned on an exception. VOD and series
			// categories are fetched only after this succeeds and may themselves be null.
			var liveCategories = await LoadLiveCategoriesAsync(token);
			if (liveCategories != null)
			{
				// If the player API gave no user info, an empty MagUserInfo is used so callers
				// still get a non-null object.
				if (userInfo == null) userInfo = new MagUserInfo();
				var vodCategories = await LoadVodCategoriesAsync(token);
				var seriesCategories = await LoadSeriesCategoriesAsync(token);
				playlist = new PlaylistData(null, liveCategories, vodCategories, seriesCategories, null, PortalType.UserPass, userInfo, null);
			}
		}
		catch
		{
			playlist = new PlaylistData(null, null, null, null, null, PortalType.UserPass, null, null);
		}
		return playlist;
	}

	public async Task<ISafeDictionary<string, List<M3UEntry>>> LoadChannelGroupsAsync(CancellationToken token)
	{
		var state = new ChannelGroupingState();
		// The total is reset before the Url check, so a missing Url also reports zero channels.
		belreren.AppSettings.TotalChannels = 0;
		if (Url.IsEmpty()) return null;
		var channels = await LoadChannelsAsync(token);
		if (channels != null && channels.Count > 0)
		{
			belreren.AppSettings.TotalChannels = channels.Count;
			state.LogoSize = belreren.AppSettings.ConfigMng.Instance.LogoSize;
			state.LogoVisibility = !belreren.AppSettings.ConfigMng.Instance.IsLogo ? Visibility.Collapsed : Visibility.Visible;
			state.Groups = new SafeDictionary<string, List<M3UEntry>>();
			state.CategoryCounts = new SafeDictionary<string, int>();
			// AddEntry fills Groups and CategoryCounts. When no channels come back, Groups is
			// never created and null is returned.
			channels.ForEachEnumerable<XtreamChannels>(state.AddEntry, token);
		}
		return state.Groups;
	}

	public async Task<PlaylistData> LoadLivePlaylistAsync(string categoryId, CancellationToken token)
	{
		var state = new ChannelPlaylistState();
		if (Url.IsEmpty()) return new PlaylistData(null, null, null, null, null, PortalType.UserPass, null, null);
		try
		{
			List<XtreamChannels> channels;
			// A category id limits the request to that category; an empty id loads every channel.
			if (categoryId.IsNotEmpty()) channels = await LoadChannelsAsync(categoryId, token);
			else channels = await LoadChannelsAsync(token);
			if (channels != null && channels.Count > 0)
			{
				state.LogoSize = belreren.AppSettings.ConfigMng.Instance.LogoSize;
				state.LogoVisibility = !belreren.AppSettings.ConfigMng.Instance.IsLogo ? Visibility.Collapsed : Visibility.Visible;
				state.Channels = new List<M3UEntry>(channels.Count);
				channels.ForEachEnumerable<XtreamChannels>(state.AddEntry, 1, token);
			}
		}
		catch
		{
			// ignored
		}
		// Channels stays null when nothing loads or the request throws.
		return new PlaylistData(null, state.Channels, null, null, null, PortalType.UserPass, null, null);
	}

	public async Task<ISafeDictionary<string, List<M3UEntry>>> LoadVodGroupsAsync(CancellationToken token)
	{
		var state = new VodGroupingState();
		if (Url.IsEmpty()) return null;
		var streams = await LoadVodStreamsAsync(token);
		if (streams != null && streams.Count > 0)
		{
			state.LogoSize = belreren.AppSettings.ConfigMng.Instance.LogoSize;
			state.LogoVisibility = !belreren.AppSettings.ConfigMng.Instance.IsLogo ? Visibility.Collapsed : Visibility.Visible;
			state.Groups = new SafeDictionary<string, List<M3UEntry>>();
			state.CategoryCounts = new SafeDictionary<string, int>();
			streams.ForEachEnumerable<XtreamChannels>(state.AddEntry, token);
		}
		return state.Groups;
	}

	public async Task<PlaylistData> LoadVodPlaylistAsync(string categoryId, CancellationToken token)
	{
		var state = new VodPlaylistState();
		if (Url.IsEmpty()) return new PlaylistData(null, null, null, null, null, PortalType.UserPass, null, null);
		try
		{
			List<XtreamChannels> streams;
			if (categoryId.IsNotEmpty()) streams = await LoadVodStreamsAsync(categoryId, token);
			else streams = await LoadVodStreamsAsync(token);
			if (streams != null && streams.Count > 0)
			{
				state.LogoSize = belreren.AppSettings.ConfigMng.Instance.LogoSize;
				state.LogoVisibility = !belreren.AppSettings.ConfigMng.Instance.IsLogo ? Visibility.Collapsed : Visibility.Visible;
				state.Entries = new List<M3UEntry>(streams.Count);
				streams.ForEachEnumerable<XtreamChannels>(state.AddEntry, 1, token);
			}
		}
		catch
		{
			// ignored
		}
		return new PlaylistData(null, state.Entries, null, null, null, PortalType.UserPass, null, null);
	}

	public async Task<PlaylistData> LoadPlaylistByCategoryAsync(string id, int playlistType, CancellationToken token)
	{
		// 1 lists the series of category id, 2 lists the episodes of series id, and any other
		// value returns an empty, non-null entry list.
		switch (playlistType)
		{
			case 1:
				return await LoadSeriesPlaylistAsync(id, token);
			case 2:
				return await LoadSeriesInfoPlaylistAsync(id, token);
			default:
				return new PlaylistData(null, new List<M3UEntry>(), null, null, null, PortalType.UserPass, null, null);
		}
	}

	public async Task<PlaylistData> LoadSeriesPlaylistAsync(string categoryId, CancellationToken token)
	{
		var state = new SeriesGroupingState();
		// Both the portal URL and the category id are required.
		if (Url.IsEmpty() || categoryId.IsEmpty()) return new PlaylistData(null, null, null, null, null, PortalType.UserPass, null, null);
		try
		{
			var series = await LoadSeriesAsync(categoryId, token);
			if (series != null && series.Count > 0)
			{
				// Numbering starts at 1 for each new list.
				state.NextIndex = 1;
				state.LogoSize = belreren.AppSettings.ConfigMng.Instance.LogoSize;
				// Series logos are always visible here, whatever the IsLogo setting is.
				state.LogoVisibility = Visibility.Visible;
				state.Entries = new List<M3UEntry>(series.Count);
				series.ForEachEnumerable<XtreamSeries>(state.AddEntry, token);
			}
		}
		catch
		{
			// ignored
		}
		return new PlaylistData(null, state.Entries, null, null, null, PortalType.UserPass, null, null);
	}

	public async Task<PlaylistData> LoadSeriesInfoPlaylistAsync(string seriesId, CancellationToken token)
	{
		var state = new SeriesEpisodeState();
		// The token is kept in the state so the season callback can reach it.
		state.Token = token;
		if (Url.IsEmpty() || seriesId.IsEmpty()) return new PlaylistData(null, null, null, null, null, PortalType.UserPass, null, null);
		try
		{
			XtreamSeriesInfo seriesInfo = await LoadSeriesInfoAsync(seriesId, state.Token);
			// A missing or empty episodes map leaves Entries null.
			if (seriesInfo?.episodes != null && seriesInfo.episodes.Count > 0)
			{
				state.NextIndex = 1;
				state.LogoSize = belreren.AppSettings.ConfigMng.Instance.LogoSize;
				state.LogoVisibility = !belreren.AppSettings.ConfigMng.Instance.IsLogo ? Visibility.Collapsed : Visibility.Visible;
				state.Entries = new List<M3UEntry>(seriesInfo.episodes.Count);
				// Each pair maps a season key to that season's episode list and is handed to
				// AddSeason.
				seriesInfo.episodes.ForEachEnumerable<KeyValuePair<string, List<XtreamSeriesEpisode>>>(state.AddSeason, state.Token);
			}
		}
		catch
		{
			// ignored
		}
		return new PlaylistData(null, state.Entries, null, null, null, PortalType.UserPass, null, null);
	}

	public async Task<XtreamPlayerApi> GetPlayerApiAsync(CancellationToken token)
	{
		if (Url.IsEmpty()) return null;
		XtreamPlayerApi playerApi = await GetPrimaryPlayerApiAsync(token);
		// The secondary API is tried only when the primary one returns null.
		if (playerApi == null) playerApi = await GetSecondaryPlayerApiAsync(token);
		return playerApi;
	}

	public async Task<XtreamEpgListings> LoadEpgAsync(string streamId, CancellationToken token)
	{
		if (Url.IsEmpty()) return null;
		return await LoadEpgDataAsync(streamId, token);
	}

	public async Task<XtreamEpgListings> LoadFilteredEpgAsync(string streamId, CancellationToken token)
	{
		if (Url.IsEmpty()) return null;
		XtreamEpgListings listings = await LoadEpgListingsAsync(streamId, token);
		if (listings?.epg_listings != null && listings.epg_listings.Count > 0)
		{
			// Listings whose stop time is already in the past, by the current Unix time, are
			// dropped. A listing that stops exactly now is kept.
			var cutoff = UnixtimeExtensions.UnixTimestamp();
			listings.epg_listings.RemoveAll(item => item.stop_timestamp < cutoff);
			// Sorted newest start first, so starts of 100, 300 and 200 become 300, 200, 100.
			listings.epg_listings.Sort(delegate (XtreamEpgItems first, XtreamEpgItems second) { return second.start_timestamp.CompareTo(first.start_timestamp); });
		}
		return listings;
	}

	public string BuildUrl(string id, UrlTypeEnum urlType, string typePath, string extension)
	{
		if (Url.IsEmpty()) return StringExtensions.Empty;
		if (urlType == UrlTypeEnum.Live)
		{
			// For live streams with no extension or no type path, the type segment is left out,
			// giving Url/Username/Password/id.
			if (extension.IsEmpty() || typePath.IsEmpty()) return StringExtensions.FastConcat(new[] { Url, "/", Username, "/", Password, "/", id });
			return StringExtensions.FastConcat(new[] { Url, "/", typePath, "/", Username, "/", Password, "/", id, LocalizedText.alh(-147275058), extension });
		}
		// Non-live URLs always include typePath, and a separator plus the extension are added only
		// when an extension is given.
		if (extension.IsEmpty()) return StringExtensions.FastConcat(new[] { Url, "/", typePath, "/", Username, "/", Password, "/", id });
		return StringExtensions.FastConcat(new[] { Url, "/", typePath, "/", Username, "/", Password, "/", id, LocalizedText.alh(-147275058), extension });
	}

	/// <summary>
	/// A new client is created for each call. Any exception, including cancellation, returns
	/// default(T), which is null for the entity types used here.
	/// </summary>
	private async Task<T> RequestJsonAsync<T>(string url, string parameters, CancellationToken token)
	{
		try
		{
			using (var client = new HttpClientEx())
			{
				client.UserAgent = UserAgent;
				client.Referer = baseUrl;
				client.HttpProxy = HttpProxy;
				if (headerValues.Count > 0) client.AddHeader(headerValues);
				if (cookies.Count > 0) client.AddCookie(cookies);
				var noParameters = parameters.IsEmpty();
				// POST sends the parameters as the body. It is used only when the method is not
				// GET and parameters exist; otherwise the request falls back to GET.
				if (RequestMethod != HttpRequestMethods.GET && !noParameters) return await client.PostJsonAsync<T>(url, parameters, token);
				// Parameters are appended to the URL as-is, so they must carry their own
				// separator.
				var requestUrl = !noParameters ? string.Concat(url, parameters) : url;
				return await client.GetJsonAsync<T>(requestUrl, token);
			}
		}
		catch
		{
			// ignored
		}
		return default(T);
	}

	private sealed partial class ChannelGroupingState
	{
		/// <summary>
		/// Filled by AddEntry. It stays null when no channels load, and LoadChannelGroupsAsync then
		/// returns null.
		/// </summary>
		public ISafeDictionary<string, List<M3UEntry>> Groups;
		/// <summary>
		/// Filled alongside Groups during the same pass.
		/// </summary>
		public ISafeDictionary<string, int> CategoryCounts;
		public double LogoSize;
		public Visibility LogoVisibility;
	}

	private sealed partial class ChannelPlaylistState
	{
		/// <summary>
		/// Sized to the channel count before filling. It stays null when nothing loads.
		/// </summary>
		public List<M3UEntry> Channels;
		public double LogoSize;
		public Visibility LogoVisibility;
	}

	private sealed partial class VodPlaylistState
	{
		/// <summary>
		/// Stays null when no streams load or the request throws.
		/// </summary>
		public List<M3UEntry> Entries;
		public double LogoSize;
		public Visibility LogoVisibility;
	}

	private sealed partial class VodGroupingState
	{
		public ISafeDictionary<string, List<M3UEntry>> Groups;
		public ISafeDictionary<string, int> CategoryCounts;
		public double LogoSize;
		public Visibility LogoVisibility;
	}

	private sealed partial class SeriesGroupingState
	{
		public List<M3UEntry> Entries;
		/// <summary>
		/// Set to 1 before iterating the series list.
		/// </summary>
		public int NextIndex;
		public double LogoSize;
		public Visibility LogoVisibility;
	}

	private sealed partial class SeriesEpisodeState
	{
		public List<M3UEntry> Entries;
		/// <summary>
		/// A copy of the caller's token, used for both the series info request and the season
		/// iteration.
		/// </summary>
		public CancellationToken Token;
		public int NextIndex;
		public double LogoSize;
		public Visibility LogoVisibility;
		public Action<XtreamSeriesEpisode> EpisodeAction;
	}
}
