namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// The app's name for the phone toolkit's ListPicker.
    /// </summary>
    public class ListPicker : Microsoft.Phone.Controls.ListPicker
    {
    }
}
