// Stands in for the phone's Microsoft.Phone.PictureDecoder (Microsoft.Phone.dll): decodes a JPEG stream into a
// WriteableBitmap with its real pixels.
using System;
using System.IO;
using System.Windows.Media.Imaging;
using StbImageSharp;

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            if (source == null) throw new ArgumentNullException("source");
            ImageResult image = ImageResult.FromStream(source, ColorComponents.RedGreenBlue);
            WriteableBitmap bitmap = new WriteableBitmap(image.Width, image.Height);
            int[] pixels = bitmap.Pixels;
            byte[] rgb = image.Data;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = unchecked((int)0xFF000000) | (rgb[i * 3] << 16) | (rgb[i * 3 + 1] << 8) | rgb[i * 3 + 2];
            }
            return bitmap;
        }
    }
}
