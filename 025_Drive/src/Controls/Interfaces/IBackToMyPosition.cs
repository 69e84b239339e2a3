namespace Drive.Controls.Interfaces
{
    public interface IBackToMyPosition
    {
    }
}
