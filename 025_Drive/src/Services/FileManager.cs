using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;

namespace Drive.Services
{
    /// <summary>
    /// Images the app keeps in its isolated storage.
    /// </summary>
    public static class FileManager
    {
        /// <summary>The image at the path, or null when there is none.</summary>
        public static BitmapImage LoadImage(string path)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(path))
                    return null;
                using (var stream = store.OpenFile(path, FileMode.Open, FileAccess.Read))
                {
                    var image = new BitmapImage();
                    image.SetSource(stream);
                    return image;
                }
            }
        }
    }
}
