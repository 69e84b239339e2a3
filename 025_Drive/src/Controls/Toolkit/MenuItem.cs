namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// The app's name for the phone toolkit's MenuItem.
    /// </summary>
    public class MenuItem : Microsoft.Phone.Controls.MenuItem
    {
    }
}
