// Stand-in for the phone's Windows.Storage.Streams.IRandomAccessStream (Windows Runtime).
namespace Windows.Storage.Streams
{
    public interface IRandomAccessStream : IInputStream, IOutputStream
    {
        ulong Size { get; set; }
        ulong Position { get; }
        bool CanRead { get; }
        bool CanWrite { get; }
        void Seek(ulong position);
    }
}
