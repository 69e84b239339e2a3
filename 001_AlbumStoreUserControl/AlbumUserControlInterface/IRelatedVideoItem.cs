namespace AlbumUserControlInterface
{
    /// <summary>
    /// The video that belongs to a photo (such as a cinemagraph's).
    /// </summary>
    public interface IRelatedVideoItem
    {
    }
}
