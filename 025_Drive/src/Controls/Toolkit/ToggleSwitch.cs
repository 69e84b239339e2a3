namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// The app's name for the phone toolkit's ToggleSwitch.
    /// </summary>
    public class ToggleSwitch : Microsoft.Phone.Controls.ToggleSwitch
    {
    }
}
