/*
 * Supplies an image as JPEG content from whichever source has been set. WriteToStream prefers the
 * raw stream, then a WriteableBitmap assigned through the write-only property, then the
 * BitmapImage. ContentType comes from Format, which is fixed at Jpeg, through ImageHelper.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public class ImageContent : IContent
    {
        public Stream StreamAndNotImage { get; set; }

        public BitmapImage Image { get; set; }

        private WriteableBitmap writeableBitmap;
        
        private int pixelWidth;
        private int pixelHeight;

        /// <summary>
        /// The setter also caches the bitmap's pixel size, which WriteToStream later uses as the
        /// JPEG target size.
        /// </summary>
        public WriteableBitmap WriteableBitmap
        {
            set 
            { 
                writeableBitmap = value; 
                pixelWidth = writeableBitmap.PixelWidth;
                pixelHeight = writeableBitmap.PixelHeight;
            }
        }

        public ImageFormat Format
        {
            get { return ImageFormat.Jpeg; }
        }

        public void WriteToStream(Stream stream)
        {
            if (StreamAndNotImage != null)
            {
                // Rewinds the source so it is copied from its start, so the source must be
                // seekable; afterwards the target is rewound when it can be, so the caller can
                // read it from the start.
                StreamAndNotImage.Seek(0, SeekOrigin.Begin);

                StreamAndNotImage.CopyTo(stream);

                if (stream.CanSeek)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                }
            }
            else if(writeableBitmap != null)
            {
                // Saves at the cached width and height, with orientation 0 and quality 100.
                writeableBitmap.SaveJpeg(stream, pixelWidth, pixelHeight, 0, 100);
            }
            else
            {
                // When neither source is set, Image is wrapped in a new WriteableBitmap and saved
                // the same way at its own pixel size.
                WriteableBitmap wb = new WriteableBitmap(this.Image);
                wb.SaveJpeg(stream, this.Image.PixelWidth, this.Image.PixelHeight, 0, 100);
            }
        }

        public void ReadFromStream(Stream stream)
        {
            throw new NotImplementedException();    
        }

        public void Dispose()
        {
        }

        public string ContentType 
        {
            get { return this.Format.ToContentType(); }
        }
    }
}
