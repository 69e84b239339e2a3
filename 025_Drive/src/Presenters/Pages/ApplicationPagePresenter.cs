using Drive.FrameworkExtensions;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Base class for all page presenters deriving from ApplicationPage.
    /// </summary>
    public abstract class ApplicationPagePresenter
    {
        private IPage page;

        /// <summary>
        /// Setups a presenter with a specific page.
        /// </summary>
        /// <param name="page">IPage instance.</param>
        public abstract void Setup(IPage page);

        /// <summary>
        /// Associated page instance.
        /// </summary>
        public IPage Page
        {
            get
            {
                return page;
            }
        }

        /// <summary>
        /// Sets the page for presenter.
        /// </summary>
        /// <param name="page">Page instance.</param>
        public void SetApplicationPage(IPage page)
        {
            this.page = page;
            // Setup runs again on every call, so a presenter reassigned to a page is set up once
            // for each assignment.
            Setup(page);
        }
    }
}
