namespace AlbumUserControlInterface
{
    /// <summary>
    /// The part of the current item that the view shows.
    /// </summary>
    public interface IRegionOfInterest
    {
    }
}
