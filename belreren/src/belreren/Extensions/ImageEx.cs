/*
 * Recognises BMP, PNG, JPEG, GIF and TIFF data from its first three bytes.
 */
namespace belreren.Extensions
{
    public static class ImageEx
    {
        /// <summary>
        /// BMP checks only two bytes and ignores the third.
        /// </summary>
        public static bool IsKnownImage(byte first, byte second, byte third)
        {
            switch (first)
            {
                case 0x42: //BMP
                    if (second == 0x4D)
                        return true;
                    break;

                case 0x89: //PNG
                    if (second == 0x50 && third == 0x4E)
                        return true;
                    break;

                case 0xff: //JPG
                    // JPEG matches when the second byte is 0xD9 whatever the third, or 0xD8
                    // followed by 0xFF.
                    if (second == 0xD9 || (second == 0xD8 && third == 0xFF))
                        return true;
                    break;

                case 0x47: //GIF
                    if (second == 0x49 && third == 0x46)
                        return true;
                    break;

                case 0x49: //TIFF
                    if (second == 0x49 && third == 0x2A)
                        return true;
                    break;

                case 0x4D: //TIFF
                    // This TIFF case accepts either 0x00 or 0x2A as the third byte.
                    if (second == 0x4D && (third == 0x00 || third == 0x2A))
                        return true;
                    break;
            }

            // An unlisted first byte, or a listed one whose following bytes do not match, returns
            // false.
            return false;
        }
    }
}
