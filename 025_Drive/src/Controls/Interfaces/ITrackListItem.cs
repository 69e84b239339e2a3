namespace Drive.Controls.Interfaces
{
    public interface ITrackListItem
    {
    }
}
