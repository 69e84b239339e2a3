/*
 * Saves a picture of a UI element to the phone's picture library. It renders the element into a
 * WriteableBitmap, writes that as a JPEG to a temporary isolated-storage file, then reopens the
 * file, passes the stream to MediaLibrary.SavePicture and shows a message naming the capture.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;

namespace NextGenTV
{
    public class ScreenCapture
    {
        public ScreenCapture()
        {
        }

        public void Capture(FrameworkElement Screen, string Name)
        {
            // The size is ActualWidth and ActualHeight cut to whole pixels, so an element not yet
            // laid out gives a 0-by-0 bitmap.
            WriteableBitmap wBitmap = new WriteableBitmap((int)Screen.ActualWidth, (int)Screen.ActualHeight);
            wBitmap.Render(Screen, null);
            wBitmap.Invalidate();

            // Every call reuses this one file name, so each capture overwrites the last temporary
            // JPEG.
            string jpgTempFilename = "TempJPEG";

            // Save WriteableBitmap as JPEG to TempJPEG file
            IsolatedStorageFile myStore = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream myFileStream = myStore.CreateFile(jpgTempFilename);
            // Orientation 0 and quality 100, the highest JPEG quality.
            wBitmap.SaveJpeg(myFileStream, (int)(Screen.ActualWidth), (int)(Screen.ActualHeight), 0, 100);
            myFileStream.Close();

            // Copy JPEG into Picture library
            myFileStream = myStore.OpenFile(jpgTempFilename, FileMode.Open, FileAccess.Read);
            MediaLibrary library = new MediaLibrary();
            // The saved name is "screenshot" + Name + ".jpg"; for Name "Guide" that is
            // "screenshotGuide.jpg".
            library.SavePicture("screenshot" + Name + ".jpg", myFileStream);
            myFileStream.Close();
            MessageBox.Show("Screen shot taken and put into the camera roll for " + Name);
        }
    }
}
