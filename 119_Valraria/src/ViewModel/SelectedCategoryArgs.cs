namespace Valraria.ViewModel
{
    #region Using Directives


    using GalaSoft.MvvmLight;

    #endregion

    /// <summary>
    /// Arguments used to pass the category's information to the category details page
    /// </summary>
    public class SelectedCategoryArgs
    {
        #region Fields

        /// <summary>
        /// View to send this message
        /// </summary>
        private readonly InfraStructure.Utilities.ViewHandler.Views targetView;

        /// <summary>
        /// The id of the selected category
        /// </summary>
        private string categoryId = string.Empty;

        /// <summary>
        /// The name of the selected category
        /// </summary>
        private string categoryName = string.Empty;

        #endregion

        /// <summary>
        /// Initializes a new instance of the SelectedCategoryArgs class. 
        /// </summary>
        /// <param name="view">Message recipient view</param>
        /// <param name="id">The category's id</param>
        /// <param name="name">The category's name</param>
        public SelectedCategoryArgs(InfraStructure.Utilities.ViewHandler.Views view, string id, string name)
        {
            // Id and name are read-only once built; a null id passed in replaces the empty
            // default.
            this.categoryId = id;
            this.targetView = view;
            this.categoryName = name;
        }

        /// <summary>
        /// Gets the View this message is for
        /// </summary>
        public InfraStructure.Utilities.ViewHandler.Views TargetView
        {
            // Receivers compare this with their own view and ignore messages meant for other
            // views.
            get { return this.targetView; }
        }

        /// <summary>
        /// Gets the id of the selected category
        /// </summary>
        public string CategoryId
        {
            get
            {
                return this.categoryId;
            }
        }

        /// <summary>
        /// Gets the name of the selected category
        /// </summary>
        public string CategoryName
        {
            get
            {
                return this.categoryName;
            }
        }
    }
}
