using libmpv.Collections;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace belreren.M3U
{
	/// <summary>
	/// Every loader returns entries grouped by a string key; the token lets a load or write be
	/// stopped.
	/// </summary>
	public interface IM3UFile
	{
		Task<ISafeDictionary<string, List<M3UEntry>>> LoadFromFileAsync(string file, CancellationToken ct);

		/// <summary>
		/// The user agent, header and cookie strings go with the playlist request, through the given
		/// proxy or else the program's.
		/// </summary>
		Task<ISafeDictionary<string, List<M3UEntry>>> LoadFromUrlAsync(string url, string userAgent, string headersString, string cookieString, CancellationToken ct, string httpProxy = null);

		Task<ISafeDictionary<string, List<M3UEntry>>> LoadFromStreamAsync(Stream stream, CancellationToken ct);

		/// <summary>
		/// Writes the same keyed shape the loaders return.
		/// </summary>
		Task WritePlaylistAsync(string fileName, ISafeDictionary<string, List<M3UEntry>> dict, CancellationToken ct);

		Task<MagUserInfo> GetUserInfoAsync(string url, string userAgent, CancellationToken ct);
	}
}
