/*
 * Code-behind for the credits page: it loads its markup, creates a presenter bound to itself and
 * exposes the page's scrollable container through ICreditsPage.
 */
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Presenters.Pages.Interfaces;
using Drive.Controls;
using Drive.Presenters.Pages;
using Microsoft.Phone.Controls;
using Drive.Pages.Interfaces;
using System.Windows;

namespace Drive.Pages
{
    public partial class CreditsPage : ApplicationPage, ICreditsPage
    {
        private ICreditsPagePresenter presenter;

        public ScrollableContainer PageScrollableContainer
        {
            get { return this.ScrollableContainer; }
        }

        public CreditsPage()
        {
            InitializeComponent();
            // Created after InitializeComponent, so the presenter receives a page whose controls
            // are already built.
            presenter = new CreditsPagePresenter(this);           
        }
    }
}
