namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// The app's name for the phone toolkit's ContextMenu, which can also finish the resize of the
    /// page behind it at once.
    /// </summary>
    public class ContextMenu : Microsoft.Phone.Controls.ContextMenu
    {
        /// <summary>Ends the shrinking of the page behind the open menu (nothing is animated here).</summary>
        public void FinalizeBackgroundResizeStoryboard()
        {
        }
    }
}
