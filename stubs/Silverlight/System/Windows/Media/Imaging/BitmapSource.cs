// Stands in for the phone's System.Windows.Media.Imaging.BitmapSource (Silverlight): keeps the encoded image and
// reads its pixel size from the PNG, JPEG, GIF or BMP header; no pixels are decoded.
using System;
using System.IO;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal BitmapSource() { }

        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }

        /// <summary>The encoded bytes last given by SetSource.</summary>
        internal byte[] EncodedData { get; private set; }

        public virtual void SetSource(Stream streamSource)
        {
            if (streamSource == null) throw new ArgumentNullException("streamSource");
            MemoryStream copy = new MemoryStream();
            streamSource.CopyTo(copy);
            EncodedData = copy.ToArray();
            int width, height;
            if (!ReadSize(EncodedData, out width, out height)) throw new Exception("The image could not be decoded.");
            PixelWidth = width;
            PixelHeight = height;
        }

        internal static bool ReadSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
            {
                width = d[6] | (d[7] << 8);
                height = d[8] | (d[9] << 8);
                return true;
            }
            if (d.Length >= 26 && d[0] == 'B' && d[1] == 'M')
            {
                width = BitConverter.ToInt32(d, 18);
                height = Math.Abs(BitConverter.ToInt32(d, 22));
                return true;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0xFF) { i += marker == 0xFF ? 1 : 2; continue; }
                    int length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (d[i + 5] << 8) | d[i + 6];
                        width = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }
}
