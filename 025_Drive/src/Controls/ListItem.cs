namespace Drive.Controls
{
    public class ListItem
    {
    }
}
