namespace Drive.Controls
{
    public class ScrollButtonsBar
    {
    }
}
