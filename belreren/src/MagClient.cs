using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using libmpv.Extensions;
using libmpv.HttpWeb;
using belreren.Classes;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream;
using belreren.M3U.Xtream.Entities;

/// <summary>
/// The MAG/Stalker portal client: it asks the portal's load.php what a set-top box asks, with the
/// box's MAC as a cookie and, after the handshake, the portal's token as a Bearer header. Replies
/// come wrapped in {"js": ...}; a refused request (no token, expired token, unknown box) reads as
/// null.
/// The IPlaylistClient settings hold the account's fields (SetAccount): ServerAddress the portal
/// URL, Username and Password the MAC and the serial number, LanguageCode the portal language,
/// ProxyAddress the HTTP proxy, Headers extra header lines, Cookie extra cookies, Referrer the
/// Referer (the portal URL when empty). An empty serial, device id or signature is derived from
/// the MAC, as a box derives them.
/// </summary>
public sealed class MagClient : IPlaylistClient
{
	private const string DefaultUserAgent = "Mozilla/5.0 (QtEmbedded; U; Linux; C) AppleWebKit/533.3 (KHTML, like Gecko) MAG200 stbapp ver: 2 rev: 250 Safari/533.3";
	private const string DefaultStbModel = "MAG250";

	private static MagClient instance;

	public static MagClient GetInstance()
	{
		// Created on first call and reused afterwards: the player's static calls use this one.
		return instance ?? (instance = new MagClient());
	}

	private HttpRequestMethods requestMethod = HttpRequestMethods.POST;
	private bool secureConnection;
	private string serverAddress;
	private string mac;
	private string serialNumber;
	private string deviceId;
	private string deviceId2;
	private string signature;
	private string stbModel;
	private string firmware;
	private string timeZone;
	private string language = "en";
	private string userAgent;
	private string httpProxy;
	private string headers;
	private string cookie;
	private string referrer;
	private string accountName;
	private string token;

	#region Settings

	public void SetAccount(Account account)
	{
		SetServerAddress(account.Address.TrimFast());
		SetCredentialsPair(account.Mac.TrimFast().FastToUpper(), account.SerialNumber.TrimFast());
		SetDeviceId(account.DeviceID.TrimFast());
		SetDeviceId2(account.DeviceID2.TrimFast());
		SetStbModel(account.StbModel.TrimFast());
		SetFirmware(account.Firmware.TrimFast());
		SetTimeZone(account.TimeZone.TrimFast());
		SetUserAgent(account.UserAgent.TrimFast());
		SetProxyAddress(account.HttpProxy.TrimFast());
		SetHeaders(account.Headers);
		SetCookie(account.Cookie.TrimFast());
		SetAccountName(account.Name);
		// The dialogs store "GET" or "POST"; only a leading G means GET.
		SetRequestMethod(account.RequestMethod.IsNotEmpty() && account.RequestMethod[0] == 'G' ? HttpRequestMethods.GET : HttpRequestMethods.POST);
	}

	public void SetRequestMethod(HttpRequestMethods method) { requestMethod = method; }

	public void SetSecureConnection(bool value) { secureConnection = value; }

	public string GetServerAddress() { return serverAddress; }

	public void SetServerAddress(string value) { serverAddress = value; }

	public string GetUsername() { return mac; }

	public void SetUsername(string value) { mac = value; }

	public string GetPassword() { return serialNumber; }

	public void SetPassword(string value) { serialNumber = value; }

	public void SetCredentialsPair(string username, string password)
	{
		SetUsername(username);
		SetPassword(password);
	}

	public string GetDeviceId() { return deviceId; }

	public void SetDeviceId(string value) { deviceId = value; }

	public string GetDeviceId2() { return deviceId2; }

	public void SetDeviceId2(string value) { deviceId2 = value; }

	public string GetSignature() { return signature; }

	public void SetSignature(string value) { signature = value; }

	public string GetStbModel() { return stbModel; }

	public void SetStbModel(string value) { stbModel = value; }

	public string GetFirmware() { return firmware; }

	public void SetFirmware(string value) { firmware = value; }

	public string GetTimeZone() { return timeZone; }

	public void SetTimeZone(string value) { timeZone = value; }

	public string GetLanguageCode() { return language; }

	public void SetLanguageCode(string value) { language = value; }

	public string GetUserAgent() { return userAgent; }

	public void SetUserAgent(string value) { userAgent = value; }

	public string GetProxyAddress() { return httpProxy; }

	public void SetProxyAddress(string value) { httpProxy = value; }

	public string GetHeaders() { return headers; }

	public void SetHeaders(string value) { headers = value; }

	public string GetCookie() { return cookie; }

	public void SetCookie(string value) { cookie = value; }

	public string GetReferrer() { return referrer; }

	public void SetReferrer(string value) { referrer = value; }

	public string GetAccountName() { return accountName; }

	public void SetAccountName(string value) { accountName = value; }

	private string SerialNumber => serialNumber.IfEmpty(Hash.Md5Hash(mac, 13, 'A', string.Empty));

	private string DeviceId => deviceId.IfEmpty(Hash.Sha256Hash(mac, 0, 'A', string.Empty));

	private string DeviceId2 => deviceId2.IfEmpty(Hash.Sha256Hash(SerialNumber, 0, 'A', string.Empty));

	private string Signature => signature.IfEmpty(Hash.Sha256Hash(SerialNumber + mac, 0, 'A', string.Empty));

	private string StbModel => stbModel.IfEmpty(DefaultStbModel);

	#endregion

	#region Account

	/// <summary>
	/// Handshake, then the box's profile under the new token. True when the portal gave a token and
	/// knows the box. Also what refreshes a session whose token expired.
	/// </summary>
	public async Task<bool> ConnectAsync(CancellationToken ct)
	{
		token = null;
		var handshake = await RequestAsync<MagToken>("type=stb&action=handshake&token=&prehash=0", ct);
		if (handshake == null || handshake.token.IsEmpty()) return false;
		token = handshake.token;
		// The profile request carries the random value the handshake gave, or a box's own one.
		var random = handshake.random.IfEmpty(Hash.RandomGenerator(40, "0123456789abcdef"));
		var profile = await RequestAsync<MagProfile>(StringExtensions.FastConcat(new[]
		{
			"type=stb&action=get_profile&hd=1&auth_second_step=1&not_valid_token=0&sn=", Escape(SerialNumber),
			"&stb_type=", Escape(StbModel), "&ver=", Escape(firmware), "&device_id=", Escape(DeviceId),
			"&device_id2=", Escape(DeviceId2), "&signature=", Escape(Signature), "&random=", random,
			"&timestamp=", UnixtimeExtensions.UnixTimestamp().ToString()
		}), ct);
		return profile?.id != null;
	}

	/// <summary>
	/// Opens the account: handshake and profile, then the live genres (Entry, MagGenre), the film
	/// and series categories (MagCategory) and the account info. Null when the portal refuses the
	/// box.
	/// </summary>
	public async Task<PlaylistData> LoadAccountAsync(CancellationToken ct)
	{
		if (!await ConnectAsync(ct)) return null;
		return new PlaylistData(null, await GetGenresAsync(ct), await GetCategoriesAsync("vod", ct), await GetCategoriesAsync("series", ct), null, PortalType.Mac, await GetAccountInfoAsync(ct));
	}

	public Task<List<MagGenre>> GetGenresAsync(CancellationToken ct)
	{
		return RequestAsync<List<MagGenre>>("type=itv&action=get_genres", ct);
	}

	/// <summary>
	/// The categories of vod (films) or series.
	/// </summary>
	public Task<List<MagCategory>> GetCategoriesAsync(string type, CancellationToken ct)
	{
		return RequestAsync<List<MagCategory>>(StringExtensions.FastConcat("type=", type, "&action=get_categories"), ct);
	}

	/// <summary>
	/// The account info as the player shows it: exp_date is the portal's end date, shown as it
	/// comes unless it is all digits (a unix timestamp).
	/// </summary>
	public async Task<MagUserInfo> GetAccountInfoAsync(CancellationToken ct)
	{
		var info = await RequestAsync<MagAccountInfo>("type=account_info&action=get_main_info", ct);
		return new MagUserInfo { username = mac, exp_date = info != null ? info.end_date.IfEmpty(info.expirydate) : null };
	}

	/// <summary>
	/// The reload the player offers: a new session (handshake and profile).
	/// </summary>
	public static Task StreamUpdateLink(CancellationToken ct)
	{
		return GetInstance().ConnectAsync(ct);
	}

	#endregion

	#region Lists

	/// <summary>
	/// The items of a list module (itv, vod or series) in a genre or category ("*" for all) whose
	/// names hold search, up to limit pages (0: all).
	/// </summary>
	public Task<List<T>> GetListAsync<T>(string type, string categoryId, string search, int limit, CancellationToken ct)
	{
		// Channels are filed by genre, films and series by category.
		return GetPagesAsync<T>(StringExtensions.FastConcat(new[] { "type=", type, "&action=get_ordered_list&", type == "itv" ? "genre=" : "category=", Escape(categoryId), "&search=", Escape(search) }), limit, ct);
	}

	/// <summary>
	/// A channel's guide for one day (yyyy-MM-dd), every page of it.
	/// </summary>
	public Task<List<MagEpgDataTableItem>> LoadEpgTableAsync(string channelId, string date, CancellationToken ct)
	{
		return GetPagesAsync<MagEpgDataTableItem>(StringExtensions.FastConcat("type=epg&action=get_simple_data_table&ch_id=", Escape(channelId), "&date=", Escape(date)), 0, ct);
	}

	private async Task<List<T>> GetPagesAsync<T>(string parameters, int limit, CancellationToken ct)
	{
		var items = new List<T>();
		// Pages count from 1. The loop ends at the limit, at an empty or refused page, or once the
		// items number the reply's total.
		for (var page = 1; limit <= 0 || page <= limit; page++)
		{
			var reply = await RequestAsync<MagPage<T>>(StringExtensions.FastConcat(parameters, "&p=", page.ToString()), ct);
			if (reply?.data == null || reply.data.Count == 0) break;
			items.AddRange(reply.data);
			if (items.Count >= reply.total_items) break;
		}
		return items;
	}

	/// <summary>
	/// A live genre's channels.
	/// </summary>
	public Task<PlaylistData> LoadPlaylistAsync(string id, CancellationToken ct)
	{
		return LoadFilteredPlaylistAsync("itv", id, string.Empty, 0, ct);
	}

	/// <summary>
	/// The films of a category, up to limit pages (0: all).
	/// </summary>
	public Task<PlaylistData> LoadPlaylistPageAsync(string categoryId, int limit, CancellationToken ct)
	{
		return LoadFilteredPlaylistAsync("vod", categoryId, string.Empty, limit, ct);
	}

	/// <summary>
	/// The series of a category.
	/// </summary>
	public Task<PlaylistData> LoadPlaylistByIdAsync(string id, CancellationToken ct)
	{
		return LoadFilteredPlaylistAsync("series", id, string.Empty, 0, ct);
	}

	/// <summary>
	/// The entries of a list module (itv, vod or series) in a genre or category
	/// (categoryId) whose names hold filter, up to limit pages (0: all), as the player lists them:
	/// Url is the item's portal command, Id its id (a series keeps its episode numbers in Series).
	/// </summary>
	public async Task<PlaylistData> LoadFilteredPlaylistAsync(string module, string categoryId, string filter, int limit, CancellationToken ct)
	{
		var entries = new List<M3UEntry>();
		var logoSize = belreren.AppSettings.ConfigMng.Instance.LogoSize;
		var logoVisibility = belreren.AppSettings.ConfigMng.Instance.IsLogo ? Visibility.Visible : Visibility.Collapsed;
		M3UEntry Add(string title, string cmd, string logo, string id, string genreId, UrlTypeEnum type)
		{
			var entry = new M3UEntry { Index = entries.Count + 1, Title = title, Url = cmd, LogoUrl = logo, LogoSize = logoSize, LogoVisible = logoVisibility, Id = id, GenreId = genreId, UrlType = type };
			entries.Add(entry);
			return entry;
		}
		switch (module)
		{
			case "itv":
				foreach (var channel in await GetListAsync<MagChannel>(module, categoryId, filter, limit, ct))
				{
					Add(channel.name, channel.cmd, channel.logo, channel.id, channel.tv_genre_id, UrlTypeEnum.Live).UseHttpTmpLink = channel.use_http_tmp_link;
				}
				break;
			case "series":
				foreach (var series in await GetListAsync<MagSeries>(module, categoryId, filter, limit, ct))
				{
					var entry = Add(series.name, series.cmd, series.screenshot_uri, series.id, series.category_id, UrlTypeEnum.Series);
					entry.Description = series.description;
					entry.Protocol = series.protocol;
					entry.Series = series.series;
					entry.HasFiles = series.has_files;
				}
				break;
			default:
				foreach (var vod in await GetListAsync<MagVod>(module, categoryId, filter, limit, ct))
				{
					var entry = Add(vod.name, vod.cmd, vod.screenshot_uri, vod.id, vod.category_id, UrlTypeEnum.Vod);
					entry.Description = vod.description;
					entry.Protocol = vod.protocol;
					entry.IsSeries = vod.is_series;
					entry.Series = vod.series;
					entry.HasFiles = vod.has_files;
				}
				break;
		}
		return new PlaylistData(null, entries, null, null, null, PortalType.Mac, null);
	}

	#endregion

	#region Links

	/// <summary>
	/// The playable address of a portal command: "ffmpeg http://host/ch/1" gives
	/// "http://host/ch/1"; a command without the player word before it is an address already.
	/// </summary>
	public static string GetUrlFromCommand(string cmd)
	{
		var value = cmd.TrimFast();
		var index = value.IsNotEmpty() ? value.IndexOfQuick(' ') : -1;
		return index != -1 ? value.Substring(index + 1).TrimFast() : value;
	}

	/// <summary>
	/// A live channel's link (type Live) or a catch-up programme's (TvArchive), with the channel's
	/// short guide; id is the channel's. streamType and protocol are the player's: the portal's
	/// reply decides the link.
	/// </summary>
	public static Task<PlayEntry> GetStreamLink(UrlTypeEnum type, string cmd, string streamType, string id, string protocol, CancellationToken ct)
	{
		return GetInstance().ResolvePlayEntryAsync(type, cmd, string.Empty, id, protocol, ct);
	}

	public static Task<PlayEntry> GetStreamTvArchiveLink(UrlTypeEnum type, string cmd, string streamType, string id, string protocol, CancellationToken ct)
	{
		return GetInstance().ResolvePlayEntryAsync(type, cmd, string.Empty, id, protocol, ct);
	}

	/// <summary>
	/// A film's link (type Vod) or an episode's (Series, series its episode number).
	/// </summary>
	public static Task<PlayEntry> GetFilmOrSeriesLink(UrlTypeEnum type, string cmd, string series, string id, string protocol, CancellationToken ct)
	{
		return GetInstance().ResolvePlayEntryAsync(type, cmd, series, id, protocol, ct);
	}

	/// <summary>
	/// The portal's link for cmd; null when the portal refuses it (an expired session among
	/// others), which the player answers with StreamUpdateLink and one more try.
	/// </summary>
	public async Task<PlayEntry> ResolvePlayEntryAsync(UrlTypeEnum type, string cmd, string series, string channelId, string protocol, CancellationToken ct)
	{
		// Live channels are linked by itv, catch-up programmes by tv_archive, films and episodes
		// by vod; only an episode names its number.
		var module = type == UrlTypeEnum.Live ? "itv" : type == UrlTypeEnum.TvArchive ? "tv_archive" : "vod";
		var link = await RequestAsync<MagChannel>(StringExtensions.FastConcat(new[] { "type=", module, "&action=create_link&cmd=", Escape(cmd), "&series=", type == UrlTypeEnum.Series ? Escape(series) : string.Empty, "&forced_storage=0&disable_ad=0&download=0" }), ct);
		if (link == null || link.cmd.IsEmpty()) return null;
		var epg = type == UrlTypeEnum.Live || type == UrlTypeEnum.TvArchive ? await GetShortEpgAsync(channelId, ct) : null;
		return new PlayEntry(GetUrlFromCommand(link.cmd), epg);
	}

	/// <summary>
	/// A channel's short guide (now and next).
	/// </summary>
	public static Task<List<MagEpgItem>> GetEpgInfo(string id, CancellationToken ct)
	{
		return GetInstance().GetShortEpgAsync(id, ct);
	}

	private Task<List<MagEpgItem>> GetShortEpgAsync(string channelId, CancellationToken ct)
	{
		return RequestAsync<List<MagEpgItem>>(StringExtensions.FastConcat("type=itv&action=get_short_epg&size=10&ch_id=", Escape(channelId)), ct);
	}

	#endregion

	#region Requests

	/// <summary>
	/// "http://host/c/" and "http://host/stalker_portal/c/" are the pages a box opens; their server
	/// is ../server/load.php. An address ending in .php is the server itself.
	/// </summary>
	private string LoadPhpUrl()
	{
		var url = serverAddress.TrimFast().TrimEnd('/');
		if (secureConnection && url.StartsWithQuick("http://")) url = string.Concat("https://", url.Substring(7));
		if (url.EndsWith(".php", StringComparison.OrdinalIgnoreCase)) return url;
		if (url.EndsWith("/c", StringComparison.OrdinalIgnoreCase)) url = url.Substring(0, url.Length - 2);
		return string.Concat(url, "/server/load.php");
	}

	private async Task<T> RequestAsync<T>(string parameters, CancellationToken ct)
	{
		try
		{
			using (var client = new HttpClientEx())
			{
				var url = LoadPhpUrl();
				var host = new Uri(url).Host;
				client.UserAgent = userAgent.IfEmpty(DefaultUserAgent);
				client.Referer = referrer.IfEmpty(serverAddress);
				client.HttpProxy = httpProxy;
				var requestHeaders = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("X-User-Agent", string.Concat("Model: ", StbModel, "; Link: Ethernet")) };
				if (token.IsNotEmpty()) requestHeaders.Add(new KeyValuePair<string, string>("Authorization", string.Concat("Bearer ", token)));
				if (headers.IsNotEmpty()) requestHeaders.AddRange(headers.ParseHttpHeaders());
				client.AddHeader(requestHeaders);
				// The account's own cookies go with the box's: its MAC, language and time zone.
				var cookies = cookie.IsNotEmpty() ? cookie.GetHttpCookiesFromHeader(host) : new List<Cookie>();
				cookies.Add(new Cookie("mac", mac, "/", host));
				cookies.Add(new Cookie("stb_lang", language, "/", host));
				cookies.Add(new Cookie("timezone", timeZone.IfEmpty("GMT"), "/", host));
				client.AddCookie(cookies);
				parameters = string.Concat(parameters, "&JsHttpRequest=1-xml");
				var reply = requestMethod == HttpRequestMethods.POST
					? await client.PostJsonAsync<MagResponse<T>>(url, parameters, ct)
					: await client.GetJsonAsync<MagResponse<T>>(string.Concat(url, "?", parameters), ct);
				return reply != null ? reply.js : default(T);
			}
		}
		catch
		{
			// A refusal, a reply that is not JSON, a timeout or a cancel: nothing loaded.
		}
		return default(T);
	}

	private static string Escape(string value)
	{
		return Uri.EscapeDataString(value ?? string.Empty);
	}

	#endregion
}
