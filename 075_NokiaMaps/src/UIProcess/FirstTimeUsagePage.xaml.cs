using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.Maps.Navigation;
using Nokia.Maps.OneWorld;
using Nokia.Maps.UIProcess.ViewModels;
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Nokia.Maps.UIProcess
{
    /// <summary>
    /// Represents the Nokia Maps privacy page which will be shown to the user when they use the application the first time
    /// </summary>
    public partial class FirstTimeUsagePage : VolatilePage
    {
        readonly ProgressIndicator progressIndicator = new ProgressIndicator();
        public const int Version = 2;
        public const string PageUrl = "/Nokia.Maps;component/UIProcess/FirstTimeUsagePage.xaml";

        /// <summary>
        /// Initializes a new instance of the <see cref="FirstTimeUsagePage"/> class.
        /// </summary>
        public FirstTimeUsagePage()
        {
            InitializeComponent();
            PageType = NavigationMessageType.ViewFTU;
            this.DataContext = new FirstTimeUsageViewModel();
            //It is mandatory to set the FlowDirection according to system language since x:uid is used for resoruces.
            LayoutRoot.FlowDirection = ScreenHelper.FlowDirection;
            progressIndicator.Text = String.Empty;
            Loaded += OnLoaded;
        }

        public static bool ShowFTU
        {
            get
            {
                bool showFtu = true;
                // The screen is shown again whenever Version is raised above the last accepted
                // one, even if the user accepted an older version.
                if (Services.SettingsService.Current.ApplicationSettings.FTUAccepted && Services.SettingsService.Current.ApplicationSettings.LastFTUVersion == FirstTimeUsagePage.Version)
                {
                    showFtu = false;
                }
                return showFtu;
            }
        }

        /// <summary>
        /// Called when the user navigate to the page
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Navigation.NavigationEventArgs" /> instance containing the event data.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            var viewModel = DataContext as ViewModels.FirstTimeUsageViewModel;            
            if (viewModel != null)
            {
                // Must run after base.OnNavigatedTo, which is where RedirectPath is set from the
                // message or the tombstone.
                viewModel.RedirectPath = RedirectPath;
            }
            // The FTU message is consumed here so a later navigation does not treat it as new; the
            // path already lives in the tombstone.
            if (NavigationMessage.Current is FTUNavigationMessage)
            {
                NavigationMessage.Current = null;
            }
        }

        /// <summary>
        ///  Called when the page is removed from the navigation journal.
        /// </summary>
        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            var viewModel = (FirstTimeUsageViewModel)DataContext;
            if (viewModel != null)
            {
                // Dropping the command when the page leaves the journal lets the view model
                // release it, and with it any CanExecuteChanged handler still attached.
                viewModel.AcceptPrivacyCommand = null;
            }            
            base.OnRemovedFromJournal(e);
        }

        private void OnLoaded(object sender,RoutedEventArgs e)
        {
            var viewModel = (FirstTimeUsageViewModel)DataContext;
            // The handler is attached before the check so a change fired right after it is not
            // missed; if the command can already run, it is removed at once.
            viewModel.AcceptPrivacyCommand.CanExecuteChanged += OnCanExecuteChanged;
            if(!viewModel.AcceptPrivacyCommand.CanExecute(null))
            {
                SystemTray.SetProgressIndicator(this, progressIndicator);
                progressIndicator.IsIndeterminate = true;
                progressIndicator.IsVisible = true;
            }
            else
            {
                viewModel.AcceptPrivacyCommand.CanExecuteChanged -= OnCanExecuteChanged;
            }
        }

        private void OnCanExecuteChanged(object sender,EventArgs e)
        {
            var viewModel = (FirstTimeUsageViewModel)DataContext;
            // The handler removes itself on the first change, so the indicator is hidden once,
            // whatever the new CanExecute value is.
            viewModel.AcceptPrivacyCommand.CanExecuteChanged -= OnCanExecuteChanged;
            progressIndicator.IsIndeterminate = false;
            progressIndicator.IsVisible = false;
        }
    }
}
