namespace Drive.Controls
{
    public class PickFromMapEventArgs
    {
    }
}
