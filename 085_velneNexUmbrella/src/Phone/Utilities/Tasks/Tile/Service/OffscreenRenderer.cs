/*
 * Draws a FrameworkElement into a 173 by 173 JPEG. GenerateTile writes it to a file under
 * /Shared/ShellContent in the application's isolated storage and returns an isostore: URI, while
 * GenerateAlbumArt writes it into a stream the caller provides. Both lay the element out
 * repeatedly before drawing. File names pass through CleanTileName, so GenerateTile and DeleteTile
 * agree on the same path.
 */
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System;
using System.Text.RegularExpressions;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service
{
    public class OffscreenRenderer
    {
        public static string GenerateTile(FrameworkElement element, string tileName)
        {
            tileName = CleanTileName(tileName);
            var fileName = string.Format("/Shared/ShellContent/{0}.jpg", tileName);
            var fileUri = string.Format("isostore:{0}", fileName);

            // Generate Bitmap
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Generate Bitmap
                var bitmap = new WriteableBitmap(173, 173);

                // Runs measure and arrange up to eleven times, stopping once the element reports
                // exactly 173 by 173; after the last pass it is drawn at whatever size it has.
                for (int i = 10; i >= 0; --i)
                {
                    element.Measure(new Size(173, 173));
                    element.Arrange(new Rect(0, 0, 173, 173));
                    element.UpdateLayout();

                    if (element.ActualHeight == 173 && element.ActualWidth == 173)
                        break;
                }

                bitmap.Render(element, new TranslateTransform());

                using (var stream = isoStore.CreateFile(fileName))
                {
                    bitmap.Invalidate();
                    // Orientation is 0 and quality is 100; CreateFile replaces any existing image
                    // with the same name.
                    bitmap.SaveJpeg(stream, 173, 173, 0, 100);
                }
            }
            // Return File Uri
            return fileUri;
        }

        public static void DeleteTile(string tileName)
        {
            tileName = CleanTileName(tileName);
            string file = string.Format(CultureInfo.InvariantCulture , "/Shared/ShellContent/{0}.jpg", tileName);

            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Deleting a tile that has no image does nothing.
                if (isoStore.FileExists(file))
                {
                    isoStore.DeleteFile(file);
                }                
            }
        }

        static string CleanTileName(string tileName)
        {
            // Removes every character outside A–Z, a–z and 0–9, so "My Tile_back" becomes
            // "MyTileback" and names differing only in such characters map to the same file.
            Regex rgx = new Regex("[^A-Za-z0-9]");
            return rgx.Replace(tileName, "");
        }


        public static void GenerateAlbumArt(FrameworkElement element, Stream stream)
        {
            // Generate Bitmap
            var bitmap = new WriteableBitmap(173, 173);

            for (int i = 10; i >= 0; --i)
            {
                element.Measure(new Size(173, 173));
                element.Arrange(new Rect(0, 0, 173, 173));
                element.UpdateLayout();

                if (element.ActualHeight == 173 && element.ActualWidth == 173)
                    break;
            }

            bitmap.Render(element, new TranslateTransform());
            bitmap.Invalidate();
            bitmap.SaveJpeg(stream, 173, 173, 0, 100);

            // Rewinds the caller's stream so it can be read from the start; the stream is left
            // open.
            stream.Position = 0;
        }
    }
}
