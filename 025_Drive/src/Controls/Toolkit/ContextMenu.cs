namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// The app's name for the phone toolkit's ContextMenu.
    /// </summary>
    public class ContextMenu : Microsoft.Phone.Controls.ContextMenu
    {
    }
}
