namespace AlbumUserControlInterface
{
    /// <summary>
    /// A video item's playable source.
    /// </summary>
    public interface IMediaContentPlayableSource
    {
    }
}
