using Microsoft.Phone.Controls;
using Nokia.SilentInstaller.Runtime;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
namespace Nokia.SilentInstaller.TestUI
{
    /// <summary>
    /// The main page of the silent installer test UI which allows the user to view all current installation
    /// progresses of a session.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        #region Fields (4)

        /// <summary>
        /// The internal application view model.
        /// </summary>
        private readonly ApplicationViewModel _model;

        /// <summary>
        /// Timer to refresh the UI at a regular basis
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// A counter which is used to decide whether to update the package cache.
        /// </summary>
        private int _updateCounter;

        /// <summary>
        /// The global data provider 
        /// </summary>
        private readonly InstallDataProvider _dataProvider = new InstallDataProvider();

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="MainPage"/> class.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            // The page starts on the Tier3 set, matching the initial title and hyperlink text in
            // the page markup.
            this._dataProvider.MultivariantEnabled = false;
            this._model = new ApplicationViewModel(this._dataProvider);
            this.Loaded += this.MainPageLoaded;

            this._timer = new DispatcherTimer();
            this._timer.Tick += (senderd, ed) => this.UpdateDataContext();
        }

        #endregion Constructors

        #region Methods (7)

        // Protected Methods (2) 
        
        /// <summary>
        /// The on navigated from.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            this.StopTimer();
        }

        /// <summary>
        /// The on navigated to.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Loaded also starts the timer, so this check avoids restarting it when returning to
            // the page.
            if (!this._timer.IsEnabled)
            {
                this.StartTimer();
            }

            // remove the last back entry 
            if (!this.NavigationService.CanGoBack)
            {
                return;
            }

            // Removing the previous page keeps the back button from returning to it.
            this.NavigationService.RemoveBackEntry();
        }

        // Private Methods (5) 

        /// <summary>
        /// Assigns the view model to the root layout grid
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void MainPageLoaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this._model;
            this.StartTimer();
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        private void StartTimer()
        {
            // Stopping first lets this be called while running, as the toggle does, without
            // doubling ticks.
            this._timer.Stop();

            // Refreshes at once so the list fills without waiting for the first three-second tick.
            this.UpdateDataContext();

            this._timer.Interval = TimeSpan.FromSeconds(3);
            this._timer.Start();
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        private void StopTimer()
        {
            this._timer.Stop();
        }

        /// <summary>
        /// Invoked when the hyperlink item is pressed and toggles the installation status selector between tier3
        /// and multivariant.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void ToggleStatusDisplay(object sender, RoutedEventArgs e)
        {
            this._dataProvider.MultivariantEnabled = !this._dataProvider.MultivariantEnabled;
            this.hyperlink.Content = this._dataProvider.MultivariantEnabled ? "(Show Tier3)" : "(Show Multivariant)";
            this.titleTextBlock.Text = this._dataProvider.MultivariantEnabled ? "Multivariant Status" : "Tier3 Status";
            // The old set's items are cleared before the timer loads rows from the new registry
            // root.
            this._model.Reset();
            this.StartTimer();
        }

        /// <summary>
        /// Updates the current data context.
        /// </summary>
        private void UpdateDataContext()
        {
            var runtime = new CSilentInstallerRuntime();
            var state = runtime.GetRegDWORDValue(this._dataProvider.SilentInstallerRootRegsz, "WorkCompletedForSession");
            switch (state)
            {
                // A state of 1 stops polling for good until the page is revisited or the set is
                // toggled.
                case 0:
                    this.loadingProgressBar.IsVisible = false;
                    break;

                case 1:
                    this.StopTimer();
                    this.loadingProgressBar.IsVisible = false;
                    break;

                case 2:
                    this.loadingProgressBar.IsVisible = true;
                    break;
            }

            // The package list is reloaded on the first tick and then on every fifth, about every
            // fifteen seconds.
            if ((this._updateCounter % 5) == 0)
            {
                ApplicationViewModel.UpdatePackageCache();
            }

            var result = runtime.QueryInstalledApplications(this._dataProvider.SilentInstallerRootRegsz);
            if (result != null)
            {
                // Copied to an array first so the query result is fully read before any view item
                // changes.
                Array.ForEach(result.ToArray(), temp => this._model.UpdateOrAddApplicationViewItem(temp));
            }

            this._updateCounter++;
        }

        #endregion Methods
    } // End class: MainPage
} // End namespace: Nokia.SilentInstaller.TestUI
