namespace Valraria.ViewModel
{
    using Valraria.InfraStructure.Utilities;

    /// <summary>
    /// Messenger argument
    /// Used with the GalaSoft.MvvmLight messenger
    /// </summary>
    public class MyVideosArgs
    {
        /// <summary>
        /// target view to navigate to
        /// </summary>
        private ViewHandler.Views targetView;

        /// <summary>
        /// Initializes a new instance of the MyVideosArgs class
        /// </summary>
        /// <param name="view">View to navigate to</param>
        /// <param name="update">Lists to update</param>
        /// <param name="refresh">Whether the lists must be reloaded</param>
        public MyVideosArgs(ViewHandler.Views view, MyVideosViewIds update = MyVideosViewIds.All, bool refresh = false)
        {
            // Defaults reload every list only when RefreshNeeded is true or the receiver's data is
            // stale.
            this.targetView = view;
            this.Update = update;
            this.RefreshNeeded = refresh;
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

        public MyVideosViewIds Update
        {
            get;
            set;
        }

        public bool RefreshNeeded
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike MainViewArgs.MainViewUpdateIds, All is the last value here (3).
        /// </summary>
        public enum MyVideosViewIds
        {
            MyVideos,       // 0
            WatchLater,     // 1
            Likes,          // 2
            All,            // 3
        }
    }
}
