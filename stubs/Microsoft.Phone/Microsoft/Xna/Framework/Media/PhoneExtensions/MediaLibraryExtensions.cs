// Stands in for the phone's Microsoft.Xna.Framework.Media.PhoneExtensions.MediaLibraryExtensions (Microsoft.Xna.Framework.dll).
using System.IO;

namespace Microsoft.Xna.Framework.Media.PhoneExtensions
{
    public static class MediaLibraryExtensions
    {
        private const string PhonePictures = @"C:\Data\Users\Public\Pictures\";

        /// <summary>The picture's path in the phone's pictures folder. The phone's C:\ lands in the app's data folder, where
        /// the host runs: there a link of the folder's name leads to the media library's folder, so the app's file calls
        /// on the path reach the picture.</summary>
        public static string GetPath(this Picture picture)
        {
            string link = Path.Combine(Path.GetDirectoryName(global::Windows.Storage.ApplicationData.Current.LocalFolder.Path), PhonePictures);
            if (new FileInfo(link).LinkTarget != MediaLibrary.PicturesFolder)
            {
                File.Delete(link);
                Directory.CreateSymbolicLink(link, MediaLibrary.PicturesFolder);
            }
            return PhonePictures + "/" + picture.Name;
        }
    }
}
