// Stand-in for the phone's Windows.Storage.Streams.IContentTypeProvider (Windows Runtime).
namespace Windows.Storage.Streams
{
    public interface IContentTypeProvider
    {
        string ContentType { get; }
    }
}
