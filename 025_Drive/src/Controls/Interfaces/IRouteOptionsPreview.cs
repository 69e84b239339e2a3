namespace Drive.Controls.Interfaces
{
    public interface IRouteOptionsPreview
    {
    }
}
