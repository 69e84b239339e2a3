using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.Utils;
using Microsoft.Phone.Controls;

namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// The base of the app's pages. The app creates each page's presenter by reflection from
    /// Presenter: the name set on the page, else the page's own name with "Presenter" in
    /// Drive.Presenters.Pages (Drive.Pages.FTU.WelcomePage has Drive.Presenters.Pages.FTU.WelcomePagePresenter). Pages that make their presenter themselves have none here.
    /// The page raises its navigation events for the presenter.
    /// </summary>
    public class ApplicationPage : PhoneApplicationPage, IPage
    {
        private string presenter;
        private Grid dialogContainer;
        private bool newInstance = true;

        public event EventHandler<NavigationEventArgs> NavigatedTo;
        public event EventHandler<NavigationEventArgs> NavigatedFrom;
        public event EventHandler<NavigatingCancelEventArgs> NavigatingFrom;
        public event EventHandler<JournalEntryRemovedEventArgs> RemovedFromJournal;
        public event EventHandler ResumingFromBackground;

        public string Presenter
        {
            get
            {
                if (presenter == null)
                {
                    string ns = GetType().Namespace ?? "";
                    string name = (ns.StartsWith("Drive.Pages") ? "Drive.Presenters.Pages" + ns.Substring("Drive.Pages".Length) : ns) + "." + GetType().Name + "Presenter";
                    Type type = GetType().Assembly.GetType(name);
                    presenter = type != null && typeof(Drive.Presenters.Pages.ApplicationPagePresenter).IsAssignableFrom(type) ? name : "";
                }
                return presenter;
            }
            set { presenter = value; }
        }

        public bool PresenterLoaded { get; set; }

        public Uri Uri { get; private set; }

        public IDictionary<string, string> QueryString
        {
            get { return NavigationContext.QueryString; }
        }

        public IDictionary<string, object> PageState
        {
            get { return State; }
        }

        /// <summary>True when the page was made again after the app was tombstoned and its state restored.</summary>
        public bool ComingBackFromTombstoning { get; private set; }

        /// <summary>The panel the app's dialogs are shown in, over the page's content.</summary>
        public Panel DialogContainer
        {
            get
            {
                if (dialogContainer == null)
                {
                    dialogContainer = new Grid();
                    UIElement content = Content;
                    Content = dialogContainer;
                    if (content != null)
                        dialogContainer.Children.Add(content);
                }
                return dialogContainer;
            }
        }

        public void FireResumingFromBackgroundEvent()
        {
            if (ResumingFromBackground != null)
                ResumingFromBackground(this, EventArgs.Empty);
        }

        public void ShowGoOnlineDialog(Action proceedAction)
        {
            CommonDialogHelper.ShowGoOnlineDialog(StringResources.wp7_drive_go_online_to_open_internet_dlg, proceedAction, this);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Uri = e.Uri;
            ComingBackFromTombstoning = newInstance && State.Count > 0;
            newInstance = false;
            if (NavigatedTo != null)
                NavigatedTo(this, e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (NavigatedFrom != null)
                NavigatedFrom(this, e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            if (NavigatingFrom != null)
                NavigatingFrom(this, e);
        }

        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            if (RemovedFromJournal != null)
                RemovedFromJournal(this, e);
        }
    }
}
