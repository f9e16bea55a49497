using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace belreren.Extensions
{
    static partial class BitmapExtensions
    {
        /// <summary>
        /// Reads the whole file and decodes it frozen, ignoring the image cache, so the file can
        /// change or be deleted afterwards. Null when the file can't be read or decoded.
        /// </summary>
        private static ImageSource FromStream(string filePath)
        {
            try
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(filePath)))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
