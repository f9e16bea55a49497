/*
 * Downloads an image over HTTP and turns it into an ImageSource, or loads one from a file path on
 * a background thread. A download is decoded only after its first bytes match a known image
 * signature, and any failure yields null.
 */
using libmpv.HttpWeb;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using libmpv.Extensions;

namespace belreren.Extensions
{
    static partial class BitmapExtensions
    {
        public static async Task<ImageSource> DownloadRemoteImageAsync(this string url, string userAgent, CancellationToken ct, int timeout = 0)
        {
            // A url that fails the IsHttp check returns null without making any request.
            if (!url.IsHttp())
                return null;

            try
            {
                ImageSource imageSource = null;

                using (HttpClientEx httpClient = new HttpClientEx())
                {
                    httpClient.UserAgent = userAgent;

                    // A timeout of zero or less keeps the client's own default.
                    if (timeout > 0)
                    {
                        httpClient.Timeout = timeout;
                    }

                    httpClient.HttpProxy = AppSettings.Instance.GetWebProxy();

                    var imgBytes = await httpClient.GetBytesAsync(url, ct);

                    // Needs at least four bytes, no cancellation, and a recognised signature in
                    // the first three bytes; otherwise imageSource stays null.
                    if (null != imgBytes && imgBytes.Length > 3 && !ct.IsCancellationRequested && ImageEx.IsKnownImage(imgBytes[0], imgBytes[1], imgBytes[2]))
                    {
                        var decoder = BitmapDecoder.Create(new MemoryStream(imgBytes),
                            BitmapCreateOptions.None, BitmapCacheOption.Default);

                        // Only the first frame is kept, so a multi-frame image shows just its
                        // first frame.
                        if (decoder.Frames.Count > 0)
                        {
                            imageSource = decoder.Frames[0];
                        }
                    }
                }

                return imageSource;
            }
            catch
            {
                // Any exception from the proxy lookup, download or decoding is swallowed and
                // reported as null, the same as an unrecognised image.
                return null;
            }
        }

        /// <summary>
        /// Loads BitmapImage from file by using streaming
        /// https://www.codeproject.com/Articles/36468/WPF-Image-Loading-and-Processing
        /// https://msdn.microsoft.com/en-us/library/system.windows.media.imaging.bitmapimage.createoptions(v=vs.110).aspx
        /// 
        /// You need to set the CreateOptions to IgnoreImageCache if you want to subsequently change the file and have the changes take effect.
        /// </summary>
        public static async Task<ImageSource> LoadImage(this string filePath)
        {
            // ConfigureAwait(false) means the caller's continuation may resume off the UI thread.
            return await Task.Run(() => FromStream(filePath)).ConfigureAwait(false);
        }
    }
}
