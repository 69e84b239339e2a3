// Stand-in for the phone's Windows.Storage.StorageDeleteOption (Windows Runtime).
namespace Windows.Storage
{
    public enum StorageDeleteOption
    {
        Default = 0,
        PermanentDelete = 1,
    }
}
