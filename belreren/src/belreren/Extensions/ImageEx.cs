namespace belreren.Extensions
{
    public static class ImageEx
    {
        /// <summary>
        /// Recognises BMP, PNG, JPEG, GIF and TIFF by their leading bytes; any other content,
        /// including text, returns false.
        /// </summary>
        public static bool IsKnownImage(byte b1, byte b2, byte b3)
        {
            switch (b1)
            {
                case 0x42: //BMP
                    if (b2 == 0x4D)
                        return true;
                    break;

                case 0x89: //PNG
                    if (b2 == 0x50 && b3 == 0x4E)
                        return true;
                    break;

                case 0xff: //JPG
                    if (b2 == 0xD9 || (b2 == 0xD8 && b3 == 0xFF))
                        return true;
                    break;

                case 0x47: //GIF
                    if (b2 == 0x49 && b3 == 0x46)
                        return true;
                    break;

                case 0x49: //TIFF
                    if (b2 == 0x49 && b3 == 0x2A)
                        return true;
                    break;

                case 0x4D: //TIFF
                    if (b2 == 0x4D && (b3 == 0x00 || b3 == 0x2A))
                        return true;
                    break;
            }

            return false;
        }
    }
}
