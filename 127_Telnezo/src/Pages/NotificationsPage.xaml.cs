/*
 * Code-behind for the notifications page, which lets the user switch between two activity criteria
 * from the application bar menu and open an activity from the list. On each navigation it logs a
 * page view to Google Analytics. It then builds one menu item from each of the first two entries
 * of the view model's ActivitiesEnum and subscribes to the view model's property changes. A menu
 * click runs ChangeCriteriaCommand with the matching entry. When ActivitiesCriteria changes, the
 * menu is rebuilt to show only the item for the other criterion.
 */
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telnezo.Common.ViewModels.UserControlsViewModels;
using Telnezo.Managers;
using Telnezo.ViewModels;

namespace Telnezo.Pages
{
    public partial class NotificationsPage : PageBasedView
    {
        #region Members

        /// <summary>
        /// Both items are kept in fields so UpdateAppBarByCriteria can re-add them after clearing
        /// the menu; at most one is in the menu at a time.
        /// </summary>
        private ApplicationBarMenuItem followeesMenuItem;
        private ApplicationBarMenuItem youMenuItem;

        #endregion

        #region Constructors

        public NotificationsPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Overrides

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            GoogleAnalytics.AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Notifications page");

            // If DataContext is not a NotificationsPageViewModel, no items are built and no
            // handler is attached, so the app bar menu is never rebuilt.
            var viewModel = this.DataContext as NotificationsPageViewModel;
            if (viewModel != null)
            {
                // You
                this.youMenuItem = new ApplicationBarMenuItem(viewModel.ActivitiesEnum[0].EnumDescription);
                this.youMenuItem.Click += youMenuItem_Click;

                // Followees
                this.followeesMenuItem = new ApplicationBarMenuItem(viewModel.ActivitiesEnum[1].EnumDescription);
                this.followeesMenuItem.Click += followeesMenuItem_Click;

                // Attached only after both items exist, so UpdateAppBarByCriteria never adds a
                // null item.
                viewModel.PropertyChanged += viewModel_PropertyChanged;
            }
            
            base.OnNavigatedTo(e);
        }

        #endregion

        #region Event Handlers

        private void youMenuItem_Click(object sender, System.EventArgs e)
        {
            var viewModel = this.DataContext as NotificationsPageViewModel;
            if (viewModel != null)
            {
                viewModel.ChangeCriteriaCommand.Execute(viewModel.ActivitiesEnum[0]);
            }
        }

        private void followeesMenuItem_Click(object sender, System.EventArgs e)
        {
            var viewModel = this.DataContext as NotificationsPageViewModel;
            if (viewModel != null)
            {
                viewModel.ChangeCriteriaCommand.Execute(viewModel.ActivitiesEnum[1]);
            }
        }

        void viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActivitiesCriteria")
            {
                var viewModel = this.DataContext as NotificationsPageViewModel;
                if (viewModel != null)
                {
                    this.UpdateAppBarByCriteria(viewModel.ActivitiesCriteria);
                }
            }
        }

        private void UpdateAppBarByCriteria(Telnezo.ViewModels.ActivitiesSearchCriteria criteria)
        {
            // Clearing first keeps the menu to a single entry; for example, switching to Followees
            // leaves only the "you" item. Any other criteria value leaves the menu empty.
            this.ApplicationBar.MenuItems.Clear();

            switch (criteria)
            {
                case Telnezo.ViewModels.ActivitiesSearchCriteria.Self:
                    this.ApplicationBar.MenuItems.Add(this.followeesMenuItem);
                    break;
                case Telnezo.ViewModels.ActivitiesSearchCriteria.Followees:
                    this.ApplicationBar.MenuItems.Add(this.youMenuItem);
                    break;
            }
        }

        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedItem that is null or not an ActivityViewModel skips the command, so a
            // cleared selection does nothing.
            var activityVm = (sender as LongListSelector).SelectedItem as ActivityViewModel;
            var viewModel = this.DataContext as NotificationsPageViewModel;

            if (viewModel != null && activityVm != null)
            {
                // The activity's own SelectionCommand decides what happens; it is run with a null
                // parameter.
                this.ExecuteCommand(activityVm.SelectionCommand, null);
            }
        }

        #endregion
    }
}
