// Stand-in for the phone's Windows.Storage.KnownFolders (Windows Runtime): the phone's picture
// libraries as real folders under the app's data root (Pictures, Pictures/Camera Roll, Pictures/Saved Pictures).
namespace Windows.Storage
{
    public static class KnownFolders
    {
        public static StorageFolder PicturesLibrary
        {
            get { return AppDataLocation.Folder("Pictures"); }
        }

        public static StorageFolder CameraRoll
        {
            get { return AppDataLocation.Folder("Pictures", "Camera Roll"); }
        }

        public static StorageFolder SavedPictures
        {
            get { return AppDataLocation.Folder("Pictures", "Saved Pictures"); }
        }
    }
}
