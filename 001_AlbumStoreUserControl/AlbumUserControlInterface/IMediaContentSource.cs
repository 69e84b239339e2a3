namespace AlbumUserControlInterface
{
    /// <summary>
    /// Where an item's picture or video is, and what kind it is.
    /// </summary>
    public interface IMediaContentSource
    {
        string Uri { get; }
        string MimeType { get; }
    }
}
