namespace Drive.Controls.Interfaces
{
    public interface ILocationBar
    {
    }
}
