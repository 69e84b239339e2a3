namespace Drive.Controls
{
    public class MenuTile
    {
    }
}
