using libmpv.HttpWeb;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream;
using belreren.M3U.Xtream.Entities;
using libmpv.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Declared internal and outside any namespace, so only code in this assembly can name it, and it
/// needs no using directive there.
/// </summary>
internal interface IRefreshable
{
  /// <summary>
  /// Takes no arguments and returns nothing, so a caller learns of a failed refresh only through an
  /// exception.
  /// </summary>
  void Refresh();
}

/// <summary>
/// Defines the <see cref="IPlaylistProvider" />: the Xtream client, PortalClient, as callers reach
/// it through PortalClient.GetInstance().
/// </summary>
public interface IPlaylistProvider
{
  /// <summary>
  /// GET sends the parameters in the query string; POST sends them as a form.
  /// </summary>
  HttpRequestMethods RequestMethod { get; set; }

  /// <summary>
  /// The panel address the requests and stream URLs use.
  /// </summary>
  string Url { get; }

  /// <summary>
  /// The Username
  /// </summary>
  string Username { get; }

  /// <summary>
  /// The Password
  /// </summary>
  string Password { get; }

  /// <summary>
  /// The HttpProxy
  /// </summary>
  string HttpProxy { get; set; }

  /// <summary>
  /// Extra request headers, one "Name: value" a line.
  /// </summary>
  string Headers { get; set; }

  /// <summary>
  /// The UserAgent
  /// </summary>
  string UserAgent { get; set; }

  /// <summary>
  /// The LoadCookies
  /// </summary>
  /// <param name="url">The url whose host the cookies are scoped to<see cref="string"/></param>
  /// <param name="cookieHeader">The cookieHeader<see cref="string"/></param>
  void LoadCookies(string url, string cookieHeader);

  /// <summary>
  /// Logs in and loads the live, film and series categories.
  /// </summary>
  /// <returns>The <see cref="Task{PlaylistData}"/>: null when the live categories fail to load</returns>
  Task<PlaylistData> LoadPlaylistAsync(string url, string urlSuffix, string username, string password, CancellationToken token);

  /// <summary>
  /// The live channels, grouped by category id.
  /// </summary>
  /// <returns>The <see cref="Task{ISafeDictionary{string, List{M3UEntry}}}"/></returns>
  Task<ISafeDictionary<string, List<M3UEntry>>> LoadChannelGroupsAsync(CancellationToken token);

  /// <summary>
  /// The live channels of one category, or of all when categoryId is empty.
  /// </summary>
  Task<PlaylistData> LoadPlaylistByUrlAsync(string categoryId, CancellationToken token);

  /// <summary>
  /// The films, grouped by category id.
  /// </summary>
  Task<ISafeDictionary<string, List<M3UEntry>>> LoadCategoryGroupsAsync(CancellationToken token);

  /// <summary>
  /// The films of one category, or of all when categoryId is empty.
  /// </summary>
  Task<PlaylistData> LoadPlaylistFromUrlAsync(string categoryId, CancellationToken token);

  /// <summary>
  /// Type 1: the series of a category; type 2: the episodes of a series.
  /// </summary>
  Task<PlaylistData> LoadPlaylistByCategoryAsync(string id, int playlistType, CancellationToken token);

  /// <summary>
  /// The series of a category.
  /// </summary>
  Task<PlaylistData> LoadSeriesPlaylistAsync(string categoryId, CancellationToken token);

  /// <summary>
  /// The episodes of a series.
  /// </summary>
  Task<PlaylistData> LoadSeriesInfoPlaylistAsync(string seriesId, CancellationToken token);

  /// <summary>
  /// The user and server info of the login.
  /// </summary>
  Task<XtreamPlayerApi> GetPlayerApiAsync(CancellationToken token);

  /// <summary>
  /// The short programme guide of a channel.
  /// </summary>
  Task<XtreamEpgListings> LoadEpgAsync(string streamId, CancellationToken token);

  /// <summary>
  /// The full programme guide of a channel without the ended programmes, newest first.
  /// </summary>
  Task<XtreamEpgListings> LoadFilteredEpgAsync(string streamId, CancellationToken token);

  /// <summary>
  /// The BuildUrl
  /// </summary>
  /// <param name="id">The stream id<see cref="string"/></param>
  /// <param name="urlType">The urlType<see cref="UrlTypeEnum"/></param>
  /// <param name="typePath">The URL's type segment ("live", "movie", "series")<see cref="string"/></param>
  /// <param name="extension">The extension<see cref="string"/></param>
  /// <returns>The <see cref="string"/></returns>
  string BuildUrl(string id, UrlTypeEnum urlType, string typePath, string extension);
}
