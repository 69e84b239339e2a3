namespace Valraria.ViewModel
{
    #region Using Directives


    using GalaSoft.MvvmLight;

    #endregion

    /// <summary>
    /// Message carrying the selected album's id and title; only receivers matching TargetView act
    /// on it.
    /// </summary>
    public class AlbumArgs
    {
        #region Fields

        /// <summary>
        /// View to send this message
        /// </summary>
        private readonly InfraStructure.Utilities.ViewHandler.Views targetView;

        #endregion

        /// <summary>
        ///  Initializes a new instance of the AlbumArgs class
        /// </summary>
        /// <param name="view">View to send this message to</param>
        /// <param name="id">The album's id</param>
        /// <param name="title">The album's title</param>
        public AlbumArgs(InfraStructure.Utilities.ViewHandler.Views view, string id, string title)
        {
            // TargetView is fixed once built, while the id and title stay settable.
            this.targetView = view;
            this.AlbumId = id;
            this.AlbumTitle = title;
        }

        #region Properties

        /// <summary>
        /// Gets the View to send this message
        /// </summary>
        public InfraStructure.Utilities.ViewHandler.Views TargetView
        {
            get { return this.targetView; }
        }

        /// <summary>
        ///  Gets or sets the id of the Album selected
        /// </summary>
        public string AlbumId { get; set; }

        /// <summary>
        ///  Gets or sets the title of the Album selected
        /// </summary>
        public string AlbumTitle { get; set; }

        #endregion
    }
}
