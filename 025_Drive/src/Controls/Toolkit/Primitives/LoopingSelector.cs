namespace Drive.Controls.Toolkit.Primitives
{
    /// <summary>
    /// The app's name for the phone toolkit's LoopingSelector.
    /// </summary>
    public class LoopingSelector : Microsoft.Phone.Controls.Primitives.LoopingSelector
    {
    }
}
