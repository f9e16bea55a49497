using libmpv.HttpWeb;
using belreren.M3U.Xtream;
using belreren.M3U;
using belreren.M3U.Models;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Defines the <see cref="IPlaylistClient" />
/// </summary>
public interface IPlaylistClient
{
  /// <summary>
  /// The SetRequestMethod
  /// </summary>
  /// <param name="method">The method<see cref="HttpRequestMethods"/></param>
  void SetRequestMethod(HttpRequestMethods method);

  /// <summary>
  /// The SetSecureConnection
  /// </summary>
  /// <param name="value">The value<see cref="bool"/></param>
  void SetSecureConnection(bool value);

  /// <summary>
  /// The GetServerAddress
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetServerAddress();

  /// <summary>
  /// The SetServerAddress
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetServerAddress(string value);

  /// <summary>
  /// The GetUsername
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetUsername();

  /// <summary>
  /// The SetUsername
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetUsername(string value);

  /// <summary>
  /// The GetPassword
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetPassword();

  /// <summary>
  /// The SetPassword
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetPassword(string value);

  /// <summary>
  /// The GetDeviceId
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetDeviceId();

  /// <summary>
  /// The SetDeviceId
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetDeviceId(string value);

  /// <summary>
  /// The GetUserAgent
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetUserAgent();

  /// <summary>
  /// The SetUserAgent
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetUserAgent(string value);

  /// <summary>
  /// The GetStbModel
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetStbModel();

  /// <summary>
  /// The SetStbModel
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetStbModel(string value);

  /// <summary>
  /// The GetTimeZone
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetTimeZone();

  /// <summary>
  /// The SetTimeZone
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetTimeZone(string value);

  /// <summary>
  /// The GetSignature
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetSignature();

  /// <summary>
  /// The SetSignature
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetSignature(string value);

  /// <summary>
  /// The GetProxyAddress
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetProxyAddress();

  /// <summary>
  /// The SetProxyAddress
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetProxyAddress(string value);

  /// <summary>
  /// The GetFirmware
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetFirmware();

  /// <summary>
  /// The SetFirmware
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetFirmware(string value);

  /// <summary>
  /// The GetLanguageCode
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetLanguageCode();

  /// <summary>
  /// The SetLanguageCode
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetLanguageCode(string value);

  /// <summary>
  /// The GetAccountName
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetAccountName();

  /// <summary>
  /// The SetAccountName
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetAccountName(string value);

  /// <summary>
  /// The GetHeaders
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetHeaders();

  /// <summary>
  /// The SetHeaders
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetHeaders(string value);

  /// <summary>
  /// The GetDeviceId2
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetDeviceId2();

  /// <summary>
  /// The SetDeviceId2
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetDeviceId2(string value);

  /// <summary>
  /// The GetReferrer
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetReferrer();

  /// <summary>
  /// The SetReferrer
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetReferrer(string value);

  /// <summary>
  /// The GetCookie
  /// </summary>
  /// <returns>The <see cref="string"/></returns>
  string GetCookie();

  /// <summary>
  /// The SetCookie
  /// </summary>
  /// <param name="value">The value<see cref="string"/></param>
  void SetCookie(string value);

  /// <summary>
  /// The SetCredentialsPair
  /// </summary>
  /// <param name="username">The username<see cref="string"/></param>
  /// <param name="password">The password<see cref="string"/></param>
  void SetCredentialsPair(string username, string password);

  /// <summary>
  /// The LoadPlaylistAsync
  /// </summary>
  /// <param name="id">The id<see cref="string"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlaylistData}"/></returns>
  Task<PlaylistData> LoadPlaylistAsync(string id, CancellationToken ct);

  /// <summary>
  /// The ResolvePlayEntryAsync
  /// </summary>
  /// <param name="type">The type<see cref="UrlTypeEnum"/></param>
  /// <param name="cmd">The cmd<see cref="string"/></param>
  /// <param name="series">The series<see cref="string"/></param>
  /// <param name="channelId">The channelId<see cref="string"/></param>
  /// <param name="protocol">The protocol<see cref="string"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlayEntry}"/></returns>
  Task<PlayEntry> ResolvePlayEntryAsync(UrlTypeEnum type, string cmd, string series, string channelId, string protocol, CancellationToken ct);

  /// <summary>
  /// The LoadPlaylistPageAsync
  /// </summary>
  /// <param name="categoryId">The categoryId<see cref="string"/></param>
  /// <param name="limit">The limit<see cref="int"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlaylistData}"/></returns>
  Task<PlaylistData> LoadPlaylistPageAsync(string categoryId, int limit, CancellationToken ct);

  /// <summary>
  /// The LoadFilteredPlaylistAsync
  /// </summary>
  /// <param name="module">The module<see cref="string"/></param>
  /// <param name="categoryId">The categoryId<see cref="string"/></param>
  /// <param name="filter">The filter<see cref="string"/></param>
  /// <param name="limit">The limit<see cref="int"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlaylistData}"/></returns>
  Task<PlaylistData> LoadFilteredPlaylistAsync(string module, string categoryId, string filter, int limit, CancellationToken ct);

  /// <summary>
  /// The LoadPlaylistByIdAsync
  /// </summary>
  /// <param name="id">The id<see cref="string"/></param>
  /// <param name="ct">The ct<see cref="CancellationToken"/></param>
  /// <returns>The <see cref="Task{PlaylistData}"/></returns>
  Task<PlaylistData> LoadPlaylistByIdAsync(string id, CancellationToken ct);
}
