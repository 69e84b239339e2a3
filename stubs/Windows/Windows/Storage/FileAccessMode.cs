// Stand-in for the phone's Windows.Storage.FileAccessMode (Windows Runtime).
namespace Windows.Storage
{
    public enum FileAccessMode
    {
        Read = 0,
        ReadWrite = 1,
    }
}
