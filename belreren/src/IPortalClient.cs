using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using libmpv.Collections;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream;
using belreren.M3U.Xtream.Entities;

/// <summary>
/// The Xtream client, PortalClient, as its callers reach it through PortalClient.GetInstance().
/// </summary>
public interface IPortalClient
{
	/// <summary>GET sends the parameters in the query string; POST sends them as a form.</summary>
	HttpRequestMethods RequestMethod { get; set; }

	string UserAgent { get; set; }

	/// <summary>Extra request headers, one "Name: value" a line.</summary>
	string Headers { get; set; }

	string HttpProxy { get; set; }

	void LoadCookies(string url, string cookieHeader);

	/// <summary>Logs in and loads the live, film and series categories; null when the live categories fail to load.</summary>
	Task<PlaylistData> LoadPlaylistAsync(string url, string urlSuffix, string username, string password, CancellationToken token);

	/// <summary>The live channels, grouped by category id.</summary>
	Task<ISafeDictionary<string, List<M3UEntry>>> LoadChannelGroupsAsync(CancellationToken token);

	/// <summary>The live channels of one category, or of all when categoryId is empty.</summary>
	Task<PlaylistData> LoadLivePlaylistAsync(string categoryId, CancellationToken token);

	/// <summary>The films of one category, or of all when categoryId is empty.</summary>
	Task<PlaylistData> LoadVodPlaylistAsync(string categoryId, CancellationToken token);

	/// <summary>Type 1: the series of a category; type 2: the episodes of a series.</summary>
	Task<PlaylistData> LoadPlaylistByCategoryAsync(string id, int playlistType, CancellationToken token);

	/// <summary>The short programme guide of a channel.</summary>
	Task<XtreamEpgListings> LoadEpgAsync(string streamId, CancellationToken token);

	/// <summary>The stream URL; typePath is the URL's type segment ("live", "movie", "series").</summary>
	string BuildUrl(string id, UrlTypeEnum urlType, string typePath, string extension);
}
