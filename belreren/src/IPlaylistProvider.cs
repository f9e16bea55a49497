using libmpv.HttpWeb;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream;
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
/// Defines the <see cref="IPlaylistProvider" />
/// </summary>
public interface IPlaylistProvider
{
  /// <summary>
  /// The SetRequestMethod
  /// </summary>
  /// <param name="method">The method<see cref="HttpRequestMethods"/></param>
  void SetRequestMethod(HttpRequestMethods method);

  /// <summary>
  /// The GetPlaylistUrl
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetPlaylistUrl();

  /// <summary>
  /// The GetUserName
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetUserName();

  /// <summary>
  /// The GetAuthToken
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetAuthToken();

  /// <summary>
  /// The SetBaseUrl
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetBaseUrl(string value);

  /// <summary>
  /// The GetApiKey
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetApiKey();

  /// <summary>
  /// The SetPlaylistUrl
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetPlaylistUrl(string value);

  /// <summary>
  /// The GetSessionId
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetSessionId();

  /// <summary>
  /// The SetUserName
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetUserName(string value);

  /// <summary>
  /// The SetCredentials
  /// </summary>
  /// <param name="username">The username<see cref="string"/></param>
  /// <param name="password">The password<see cref="string"/></param>
  void SetCredentials(string username, string password);

  /// <summary>
  /// The LoadPlaylistAsync
  /// </summary>
  /// <param name="title">The title<see cref="string"/></param>
  /// <param name="cover">The cover<see cref="string"/></param>
  /// <param name="id">The id<see cref="string"/></param>
  /// <param name="categoryId">The categoryId<see cref="string"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlaylistData}"/></returns>
  Task<PlaylistData> LoadPlaylistAsync(string title, string cover, string id, string categoryId, CancellationToken ct);

  /// <summary>
  /// The LoadGroupedEntriesAsync
  /// </summary>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{ISafeDictionary{string, List{M3UEntry}}}"/></returns>
  Task<ISafeDictionary<string, List<M3UEntry>>> LoadGroupedEntriesAsync(CancellationToken ct);

  /// <summary>
  /// The LoadPlaylistPageAsync
  /// </summary>
  /// <param name="categoryId">The categoryId<see cref="string"/></param>
  /// <param name="limit">The limit<see cref="int"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlaylistData}"/></returns>
  Task<PlaylistData> LoadPlaylistPageAsync(string categoryId, int limit, CancellationToken ct);

  /// <summary>
  /// The LoadPlaylistByNameAsync
  /// </summary>
  /// <param name="id">The id<see cref="string"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlaylistData}"/></returns>
  Task<PlaylistData> LoadPlaylistByNameAsync(string id, CancellationToken ct);

  /// <summary>
  /// The LoadPlaylistByIdAsync
  /// </summary>
  /// <param name="id">The id<see cref="string"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlaylistData}"/></returns>
  Task<PlaylistData> LoadPlaylistByIdAsync(string id, CancellationToken ct);

  /// <summary>
  /// The BuildPlayUrl
  /// </summary>
  /// <param name="id">The id<see cref="string"/></param>
  /// <param name="type">The type<see cref="UrlTypeEnum"/></param>
  /// <param name="strType">The strType<see cref="string"/></param>
  /// <param name="extension">The extension<see cref="string"/></param>
  /// <returns>The <see cref="string"/></returns>
  string BuildPlayUrl(string id, UrlTypeEnum type, string strType, string extension);
}
