using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Windows.Foundation;
using Windows.Storage;

namespace FenreVo.Common
{
    public class TalnonoImageProcessor
    {
        private static TalnonoImageProcessor _instance = null;

        /// <summary>
        /// Created on first access and then reused for every later call.
        /// </summary>
        public static TalnonoImageProcessor Instance
        {
            get 
            {
                if (_instance == null)
                {
                    _instance = new TalnonoImageProcessor();                                        
                }
                return _instance;
            }
        }

        /// <summary>
        /// Downloads and resizes an image file as specified by width and height.
        /// If no width and height dimensions are specified, the default values 
        /// are used. This method is restricted to run on the Secondary tile 
        /// live tile. It saves the processed jpg file to the Share 
        /// ms-appdata:///Shared/ShellContent/ directory and only the 
        /// tile id should be passed. E.g. SampleTile
        /// </summary>
        public async Task DownloadAndProcessSecondaryTileImage(string imageUrl, string tileId, int width = 310, int height = 150)
        {
            // Because of the file check below, an existing tile image is never downloaded again,
            // so the file must be deleted to get a fresh one.
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

            // download the image from the url. If for some reason it is still there, skip it
            if (store.FileExists("/shared/shellcontent/" + tileId + ".jpg"))
                return;

            BitmapImage image = new BitmapImage();
            WriteableBitmap bitmap;
            string fileName = string.Format("{0}.jpg", tileId);
            using (HttpClient client = new HttpClient())
            {
                var response = await client.GetAsync(new Uri(imageUrl));
                using (var inputStream = await response.Content.ReadAsStreamAsync())
                {
                    image.SetSource(inputStream);
                    bitmap = new WriteableBitmap(image.PixelWidth, image.PixelHeight);
                    inputStream.Position = 0;
                    bitmap.SetSource(inputStream);
                }
            }

            // resize the image
            bitmap = bitmap.Resize(width, width * bitmap.PixelHeight / bitmap.PixelWidth, WriteableBitmapExtensions.Interpolation.Bilinear);
            // The resize above scales to the tile width and keeps the aspect ratio. For example,
            // 620x400 becomes 310x200, and this crop then keeps the top-left 310x150.
            bitmap = bitmap.Crop(0, 0, width, height);

            // This path must match the existence check above, or every call downloads again. The
            // image is saved with quality 100 at its cropped size.
            using (IsolatedStorageFileStream s = store.CreateFile("/shared/shellcontent/" + tileId + ".jpg"))
                bitmap.SaveJpeg(s, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
            bitmap.Invalidate();
            bitmap = null;
        }

        /// <summary>
        /// Intended to download, resize and crop an image for Flip tile or 
        /// cycle tile pages. Currently disabled; always returns null.
        /// </summary>
        public async Task<WriteableBitmap> DownloadProcessAndReturnImageSource(string imageUrl)
        {
            try
            {
                // temporarily disabled pending gen3
                return null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public async Task DownloadProcessAndSave(string imageUrl, StorageFolder localFolder, string localFileName)
        {
            try
            {
                // temporarily disabled pending gen3
                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Finds the bounding box of visible content by moving in from each edge until a column or
        /// row holds a pixel with nonzero alpha. For example, a 10x10 image whose only visible
        /// pixels lie in columns 2 to 7 and rows 3 to 6 gives Rect(2, 3, 5, 3).
        /// </summary>
        Rect GetCropRectangle(WriteableBitmap wb)
        {
            int wbwidth = wb.PixelWidth;
            int wbheight = wb.PixelHeight;
            int pixelWidth = 4;

            // Pixels take 4 bytes each, so a pixel's first byte is stride * y + 4 * x. The code
            // reads byte 3 of each pixel as alpha.
            int stride = wb.PixelWidth * pixelWidth;

            int maxy_b = wbheight - 1, maxx_r = wbwidth - 1;

            byte[] pixels = wb.ToByteArray();
            int i;
            int pixelPos;
            bool done = true;

            //start by running in from the LEFT side
            // run from left till we have first non transparent pixel in left side
            // run from left till also we have transparent pixel in left side, this is the left most spot to crop 
            int left_most_transparent_pixel_x_coordinate_in_original_image_left_edge = 0;
            // The flag stays true while the whole column is transparent. The scan stops at the
            // first column with a visible pixel.
            while (done && left_most_transparent_pixel_x_coordinate_in_original_image_left_edge < wbwidth)
            {
                for (i = 0; i < wbheight; i++)
                {
                    pixelPos = stride * i + pixelWidth * left_most_transparent_pixel_x_coordinate_in_original_image_left_edge;
                    if (pixels[pixelPos + 3] > 0)
                    {
                        done = false;
                        break; //head for the top
                    }
                }

                if (done)
                    left_most_transparent_pixel_x_coordinate_in_original_image_left_edge++;
            }

            //now we have left. We move top to right now.
            done = true;
            // This is the same scan from the right, so maxx_r ends on the last column that holds a
            // visible pixel.
            while (done && maxx_r >= 0)
            {
                for (i = 0; i < wbheight; i++)
                {
                    pixelPos = stride * i + pixelWidth * maxx_r;
                    if (pixels[pixelPos + 3] > 0)
                    {
                        done = false;
                        break; //end of right edge;
                    }
                }
                if (done)
                    maxx_r--;
            }

            //move top to bottom.
            done = true;
            int right_most_transparent_pixel_y_coordinate_in_original_image_top_edge = 0;
            // Rows are scanned the same way, from the top down.
            while (done && right_most_transparent_pixel_y_coordinate_in_original_image_top_edge < wbheight)
            {
                for (i = 0; i < wbwidth; i++)
                {
                    pixelPos = stride * right_most_transparent_pixel_y_coordinate_in_original_image_top_edge + pixelWidth * i;
                    if (pixels[pixelPos + 3] > 0)
                    {
                        done = false;
                        break;  //done
                    }
                }
                if (done)
                    right_most_transparent_pixel_y_coordinate_in_original_image_top_edge++;
            }

            //bottom last.
            done = true;
            while (done && maxy_b >= 0)
            {
                for (i = 0; i < wbwidth; i++)
                {

                    pixelPos = stride * maxy_b + pixelWidth * i;
                    try
                    {
                        if (pixels[pixelPos + 3] > 0)
                        {
                            done = false;
                            break; //end of bottom edge;
                        }

                    }
                    catch (Exception)
                    {                        
                        break;
                    }
                }

                if (done)
                    maxy_b--;
            }
        
            pixels = null;
            // The width and height are the differences between the found edge indices.
            return new Rect(left_most_transparent_pixel_x_coordinate_in_original_image_left_edge, right_most_transparent_pixel_y_coordinate_in_original_image_top_edge,
                            maxx_r - left_most_transparent_pixel_x_coordinate_in_original_image_left_edge,
                            maxy_b - right_most_transparent_pixel_y_coordinate_in_original_image_top_edge); // resulting crop rectangle,
                                                                    // if this ends up [0,0,0,0] there is some error and do not enable it
        }
    }
}
