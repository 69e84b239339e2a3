namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// The app's name for the phone toolkit's TransitionFrame.
    /// </summary>
    public class TransitionFrame : Microsoft.Phone.Controls.TransitionFrame
    {
    }
}
