namespace Valraria.ViewModel
{
    using Valraria.InfraStructure.Utilities;

    /// <summary>
    /// Messenger argument
    /// Used with the GalaSoft.MvvmLight messenger
    /// </summary>
    public class MainViewArgs
    {
        /// <summary>
        /// target view to navigate to
        /// </summary>
        private ViewHandler.Views targetView;

        /// <summary>
        /// Initializes a new instance of the MainViewArgs class
        /// </summary>
        /// <param name="view">View to navigate to</param>
        /// <param name="update">Part of the main view to update</param>
        public MainViewArgs(ViewHandler.Views view, MainViewUpdateIds update = MainViewUpdateIds.All)
        {
            this.targetView = view;
            // Defaults to All, so a sender that names only the view asks for every part of the
            // main view to update.
            this.Update = update;
        }

        /// <summary>
        /// Gets the view to navigate to
        /// </summary>
        public ViewHandler.Views TargetView
        {
            get
            {
                return this.targetView;
            }
        }

        public MainViewUpdateIds Update
        {
            get;
            set;
        }

        /// <summary>
        /// The numbering differs from MyVideosArgs.MyVideosViewIds, where All is 3; the two enums
        /// cannot be cast into each other.
        /// </summary>
        public enum MainViewUpdateIds
        {
            WatchLater,     // 0
            All,            // 1
            Like,           // 2
            Collections,    // 3
            None,           // 4
        }
    }
}
