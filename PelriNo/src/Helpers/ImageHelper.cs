/*
 * Serialises an image to bytes in its own RawFormat through a memory stream. The size helper
 * returns that byte count, or 0 for a null image.
 */
using System.IO;
using System.Linq;
using System.Drawing;

namespace PelriNo.Helpers
{
    public static class ImageHelper
    {
        public static byte[] GetImageByteArray(Image image)
        {
            using (Stream stream = new MemoryStream())
            {
                image.Save(stream, image.RawFormat);
                return ((MemoryStream)stream).ToArray();
            }
        }

        public static int GetImageSizeInByte(Image image)
        {
            if (image == null)
                return 0;

            byte[] toArray = GetImageByteArray(image);
            return toArray.Length;
        }
    }
}
