using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using libmpv.Collections;
using libmpv.Extensions;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream;
using belreren.M3U.Xtream.Entities;

public sealed partial class PortalClient
{
	/// <summary>
	/// Every request goes to the panel's player_api.php with the username, the password and, but
	/// for the login, the action (with its own parameters).
	/// </summary>
	private Task<T> RequestPlayerApiAsync<T>(string root, string action, CancellationToken token)
	{
		var parameters = StringExtensions.FastConcat("username=", Uri.EscapeDataString(Username), "&password=", Uri.EscapeDataString(Password), action.IsEmpty() ? StringExtensions.Empty : "&action=" + action);
		// GET appends the parameters to the url, so they carry the "?"; POST sends them as a form.
		if (RequestMethod == HttpRequestMethods.GET) parameters = "?" + parameters;
		return RequestJsonAsync<T>(root.TrimEnd('/') + "/player_api.php", parameters, token);
	}

	private Task<XtreamPlayerApi> GetPrimaryPlayerApiAsync(CancellationToken token)
	{
		return RequestPlayerApiAsync<XtreamPlayerApi>(Url, null, token);
	}

	/// <summary>
	/// The same login at the root of the address's host, for an address given with a path.
	/// </summary>
	private Task<XtreamPlayerApi> GetSecondaryPlayerApiAsync(CancellationToken token)
	{
		return RequestPlayerApiAsync<XtreamPlayerApi>(baseUrl, null, token);
	}

	private Task<List<XtreamCategory>> LoadLiveCategoriesAsync(CancellationToken token)
	{
		return RequestPlayerApiAsync<List<XtreamCategory>>(Url, "get_live_categories", token);
	}

	private Task<List<XtreamCategory>> LoadVodCategoriesAsync(CancellationToken token)
	{
		return RequestPlayerApiAsync<List<XtreamCategory>>(Url, "get_vod_categories", token);
	}

	private Task<List<XtreamCategory>> LoadSeriesCategoriesAsync(CancellationToken token)
	{
		return RequestPlayerApiAsync<List<XtreamCategory>>(Url, "get_series_categories", token);
	}

	private Task<List<XtreamChannels>> LoadChannelsAsync(CancellationToken token)
	{
		return RequestPlayerApiAsync<List<XtreamChannels>>(Url, "get_live_streams", token);
	}

	private Task<List<XtreamChannels>> LoadChannelsAsync(string categoryId, CancellationToken token)
	{
		return RequestPlayerApiAsync<List<XtreamChannels>>(Url, "get_live_streams&category_id=" + categoryId, token);
	}

	private Task<List<XtreamChannels>> LoadVodStreamsAsync(CancellationToken token)
	{
		return RequestPlayerApiAsync<List<XtreamChannels>>(Url, "get_vod_streams", token);
	}

	private Task<List<XtreamChannels>> LoadVodStreamsAsync(string categoryId, CancellationToken token)
	{
		return RequestPlayerApiAsync<List<XtreamChannels>>(Url, "get_vod_streams&category_id=" + categoryId, token);
	}

	private Task<List<XtreamSeries>> LoadSeriesAsync(string categoryId, CancellationToken token)
	{
		return RequestPlayerApiAsync<List<XtreamSeries>>(Url, "get_series&category_id=" + categoryId, token);
	}

	private Task<XtreamSeriesInfo> LoadSeriesInfoAsync(string seriesId, CancellationToken token)
	{
		return RequestPlayerApiAsync<XtreamSeriesInfo>(Url, "get_series_info&series_id=" + seriesId, token);
	}

	/// <summary>
	/// The short guide: the programme now on and the next ones.
	/// </summary>
	private Task<XtreamEpgListings> LoadEpgDataAsync(string streamId, CancellationToken token)
	{
		return RequestPlayerApiAsync<XtreamEpgListings>(Url, "get_short_epg&stream_id=" + streamId, token);
	}

	/// <summary>
	/// The whole guide the panel holds, ended programmes included.
	/// </summary>
	private Task<XtreamEpgListings> LoadEpgListingsAsync(string streamId, CancellationToken token)
	{
		return RequestPlayerApiAsync<XtreamEpgListings>(Url, "get_simple_data_table&stream_id=" + streamId, token);
	}

	/// <summary>
	/// A live channel or a film as the player lists it. Its URL comes from the shared client,
	/// the one the player uses.
	/// </summary>
	private static M3UEntry CreateEntry(XtreamChannels stream, UrlTypeEnum urlType, int index, double logoSize, Visibility logoVisibility)
	{
		var id = stream.stream_id.ToString();
		return new M3UEntry
		{
			Index = index,
			Title = stream.name,
			Id = id,
			Url = GetInstance().BuildUrl(id, urlType, stream.stream_type, stream.container_extension),
			LogoUrl = stream.stream_icon,
			LogoSize = logoSize,
			LogoVisible = logoVisibility,
			StreamType = stream.stream_type,
			GenreId = stream.category_id,
			UrlType = urlType
		};
	}

	/// <summary>
	/// Files the entry under its category id, numbered from 1 within the category.
	/// </summary>
	private static void AddToGroup(ISafeDictionary<string, List<M3UEntry>> groups, ISafeDictionary<string, int> counts, XtreamChannels stream, UrlTypeEnum urlType, double logoSize, Visibility logoVisibility)
	{
		var group = stream.category_id ?? StringExtensions.Empty;
		if (!groups.TryGetValue(group, out var entries))
		{
			entries = new List<M3UEntry>();
			groups[group] = entries;
		}
		counts.TryGetValue(group, out var count);
		counts[group] = ++count;
		entries.Add(CreateEntry(stream, urlType, count, logoSize, logoVisibility));
	}

	private sealed partial class ChannelGroupingState
	{
		public void AddEntry(XtreamChannels channel)
		{
			AddToGroup(Groups, CategoryCounts, channel, UrlTypeEnum.Live, LogoSize, LogoVisibility);
		}
	}

	private sealed partial class ChannelPlaylistState
	{
		public void AddEntry(XtreamChannels channel, int index)
		{
			Channels.Add(CreateEntry(channel, UrlTypeEnum.Live, index, LogoSize, LogoVisibility));
		}
	}

	private sealed partial class VodPlaylistState
	{
		public void AddEntry(XtreamChannels stream, int index)
		{
			Entries.Add(CreateEntry(stream, UrlTypeEnum.Vod, index, LogoSize, LogoVisibility));
		}
	}

	private sealed partial class VodGroupingState
	{
		public void AddEntry(XtreamChannels stream)
		{
			AddToGroup(Groups, CategoryCounts, stream, UrlTypeEnum.Vod, LogoSize, LogoVisibility);
		}
	}

	/// <summary>
	/// A series is a folder: no URL; its Id opens its episodes. NextIndex numbers the entries from 1.
	/// </summary>
	private sealed partial class SeriesGroupingState
	{
		public void AddEntry(XtreamSeries series)
		{
			Entries.Add(new M3UEntry
			{
				Index = NextIndex++,
				Title = series.name,
				Id = series.series_id.ToString(),
				LogoUrl = series.cover,
				LogoSize = LogoSize,
				LogoVisible = LogoVisibility,
				UrlType = UrlTypeEnum.Series
			});
		}
	}

	/// <summary>
	/// The episodes of every season in one list, numbered from 1 (NextIndex) across the seasons.
	/// </summary>
	private sealed partial class SeriesEpisodeState
	{
		public void AddSeason(KeyValuePair<string, List<XtreamSeriesEpisode>> season)
		{
			// The episode mapper is made once and reused for every season.
			if (EpisodeAction == null) EpisodeAction = AddEpisode;
			season.Value?.ForEachEnumerable(EpisodeAction, Token);
		}

		private void AddEpisode(XtreamSeriesEpisode episode)
		{
			var id = episode.id.ToString();
			Entries.Add(new M3UEntry
			{
				Index = NextIndex++,
				Title = episode.title,
				Id = id,
				Url = GetInstance().BuildUrl(id, UrlTypeEnum.Series, "series", episode.container_extension),
				LogoUrl = episode.info?.movie_image,
				Description = episode.info?.plot,
				LogoSize = LogoSize,
				LogoVisible = LogoVisibility,
				StreamType = "series",
				UrlType = UrlTypeEnum.Series
			});
		}
	}
}
