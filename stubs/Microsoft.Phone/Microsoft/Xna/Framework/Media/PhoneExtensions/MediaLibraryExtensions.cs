// Stands in for the phone's Microsoft.Xna.Framework.Media.PhoneExtensions.MediaLibraryExtensions (Microsoft.Xna.Framework.dll).
namespace Microsoft.Xna.Framework.Media.PhoneExtensions
{
    public static class MediaLibraryExtensions
    {
        public static string GetPath(this Picture picture)
        {
            return picture.FilePath;
        }
    }
}
