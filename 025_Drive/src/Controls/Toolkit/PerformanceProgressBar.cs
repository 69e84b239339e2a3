namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// The app's name for the phone toolkit's PerformanceProgressBar.
    /// </summary>
    public class PerformanceProgressBar : Microsoft.Phone.Controls.PerformanceProgressBar
    {
    }
}
