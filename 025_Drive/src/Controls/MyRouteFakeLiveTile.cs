namespace Drive.Controls
{
    public class MyRouteFakeLiveTile
    {
    }
}
