namespace Drive.Controls
{
    public class CheckBoxListItem
    {
    }
}
