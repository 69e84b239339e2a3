namespace Drive.Controls.Interfaces
{
    public interface IRichMap
    {
    }
}
