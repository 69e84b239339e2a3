namespace Drive.Controls
{
    public class RichMap
    {
    }
}
