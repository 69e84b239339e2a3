/*
 * Shows a paged activity feed for the current user and loads it from the Telnezo API client. On
 * navigation, a criteria entry is chosen, which clears the list and fetches a first page;
 * HandleResponse appends each page's activities, leaving out recordings, and records the next-page
 * cursor. When everything loaded so far has been filtered out, the loaders keep following that
 * cursor until an item appears or the pages run out. IsBusy is shared state between the loaders
 * and the next-page command, and it keeps two fetches from overlapping. Selecting an item sends an
 * analytics event and runs the item's own selection command.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Model;
using Activity = Telnezo.Api.Model.Activity;
using Telnezo.Api.Response;
using Telnezo.Common.Component;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ViewModels;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.ViewModels.UserControlsViewModels;
using Telnezo.DataSources;
using Telnezo.Model;
using Telnezo.Services.MixPanel;

#endregion

namespace Telnezo.ViewModels
{
    public class NotificationsPageViewModel : VMBasePage
    {
        /// <summary>
        /// Bound list of activity view models. It is cleared on every criteria change and only
        /// appended to by HandleResponse, so after paging it holds every non-recording activity
        /// loaded for the current criteria.
        /// </summary>
        private ObservableCollection<ActivityViewModel> notifications = new ObservableCollection<ActivityViewModel>();
        private bool isEmptyNotifications;
        private ActivityViewModel selectedItem;

        private ActivitiesSearchCriteria activitiesCriteria;
        private string activitiesCriteriaString;

        private DelegateCommand nextPageCommand;
        private DelegateCommand cameraCommand;
        private DelegateCommand<EnumContainer> changeCriteriaCommand;
        private ActivitiesCriteriaEnumeration activitiesEnum;
        private bool hasNextPage;
        private bool hasPrevPage;
        /// <summary>
        /// Cursor for the next page, taken from the latest response's Next. It is left unchanged
        /// when Next is null, so it only has meaning while HasNextPage is true.
        /// </summary>
        private Operation nextOperation;

        private readonly INavigationService navService;
        private readonly IResourcesService resourcesService;
        private readonly IMixpanelService mixService;

        /// <summary>
        /// Supplies the EnumContainer entries passed to ChangeCriteriaCommand; OnNavigatedTo uses
        /// its entry at index 1 as the starting criteria.
        /// </summary>
        public ActivitiesCriteriaEnumeration ActivitiesEnum
        {
            get { return activitiesEnum; }
        }

        public ObservableCollection<ActivityViewModel> Notifications
        {
            get { return notifications; }
            set
            {
                notifications = value;
                RaisePropertyChanged("Notifications");
            }
        }

        public bool HasNextPage
        {
            get { return hasNextPage; }
            set
            {
                hasNextPage = value;
                RaisePropertyChanged("HasNextPage");
            }
        }

        public bool HasPrevPage
        {
            get { return hasPrevPage; }
            set
            {
                hasPrevPage = value;
                RaisePropertyChanged("HasPrevPage");
            }
        }

        /// <summary>
        /// True when the whole collection is empty, not just the latest page. HandleResponse
        /// recomputes it after every page, and the loaders use it to decide whether to keep
        /// fetching.
        /// </summary>
        public bool IsEmptyNotifications
        {
            get { return isEmptyNotifications; }
            set
            {
                isEmptyNotifications = value; 
                RaisePropertyChanged("IsEmptyNotifications");
            }
        }

        public ICommand NextPageCommand
        {
            get { return nextPageCommand; }
        }

        public ICommand CameraCommand
        {
            get { return cameraCommand; }
        }

        public ICommand ChangeCriteriaCommand
        {
            get { return changeCriteriaCommand; }
        }

        public ActivitiesSearchCriteria ActivitiesCriteria
        {
            get { return activitiesCriteria; }
            set
            {
                activitiesCriteria = value;
                RaisePropertyChanged("ActivitiesCriteria");
            }
        }

        public string ActivitiesCriteriaString
        {
            get { return activitiesCriteriaString; }
            set
            {
                activitiesCriteriaString = value;
                RaisePropertyChanged("ActivitiesCriteriaString");
            }
        }

        public ActivityViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value; 
                RaisePropertyChanged("SelectedItem");

                // An item is only acted on when its SelectionCommand allows it. A "Tapped
                // Notification" event carrying the activity description is sent first if there is
                // a description. Setting null, as ChangeCriteriaCommandExecute does, only raises
                // the change notification.
                if (selectedItem != null)
                {
                    if (selectedItem.SelectionCommand.CanExecute(null))
                    {
                        if (!string.IsNullOrEmpty(selectedItem.ActivityDescription)) {
                            Dictionary<string, object> properties = new Dictionary<string, object> {
                                {"Notification Type", selectedItem.ActivityDescription}
                            };
                            mixService.SendEvent("Tapped Notification", properties);
                        }
                        SelectedItem.SelectionCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the services, which are later handed to each ActivityViewModel, and binds the
        /// commands to their private handlers; nothing is loaded until OnNavigatedTo.
        /// </summary>
        public NotificationsPageViewModel(INavigationService navService, IResourcesService resourcesService, IMixpanelService mixService)
        {
            this.navService = navService;
            this.resourcesService = resourcesService;
            this.mixService = mixService;

            activitiesEnum = new ActivitiesCriteriaEnumeration();

            nextPageCommand = new DelegateCommand(NextPageCommandExecute);
            cameraCommand = new DelegateCommand(CameraCommandExecute);
            changeCriteriaCommand = new DelegateCommand<EnumContainer>(ChangeCriteriaCommandExecute);
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // Without a connection the method returns before base.OnNavigatedTo runs, and nothing
            // is loaded.
            if (!CheckConnection(true, true))
            {
                return;
            }

            var client = TelnezoClientFactory.Client;

            // A load starts only when a current user card exists, because both API calls in
            // ChangeCriteriaCommandExecute take that card.
            if (TelnezoClientFactory.CurrentUserCard != null)
            {
                // This is an async void call, so base.OnNavigatedTo runs as soon as the first
                // await yields, before any activities arrive.
                ChangeCriteriaCommandExecute(activitiesEnum[1]);
            }

            base.OnNavigatedTo(e, dictionary);
        }

        /// <summary>
        /// Resets the list and loads the first page for the chosen criteria. IsBusy stays true
        /// across HandleResponse, so the next-page call inside it is skipped, and the
        /// empty-and-has-next check below fetches further pages instead.
        /// </summary>
        private async void ChangeCriteriaCommandExecute(EnumContainer criteria)
        {
            IsBusy = true;

            SelectedItem = null;
            ActivitiesCriteria = (ActivitiesSearchCriteria)criteria.EnumValue;
            ActivitiesCriteriaString = criteria.EnumDescription;

            TelnezoClient client = TelnezoClientFactory.Client;
            Notifications.Clear();
            ActivityResponse response = null;

            // Criteria other than Followees and Self leave response null. HandleResponse ignores a
            // null response, so the list simply stays empty.
            switch (ActivitiesCriteria)
            {
                case ActivitiesSearchCriteria.Followees:
                    response = await client.GetActivityAsync(TelnezoClientFactory.CurrentUserCard);
                    break;
                case ActivitiesSearchCriteria.Self:
                    response = await client.GetUserActivityAsync(TelnezoClientFactory.CurrentUserCard);
                    break;
            }

            HandleResponse(response);

            // For example, if the first page holds three activities that are all recordings, Count
            // stays 0 and IsEmptyNotifications becomes true; with a Next cursor present, the
            // following page is fetched here.
            if (response != null && response.IsSuccess && IsEmptyNotifications && HasNextPage)
            {
                await ExecutePageOperation(nextOperation);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Fetches the page described by operation and recurses while the collection is still empty
        /// and another page exists, so it stops at the first page that adds a visible item or at
        /// the last page. Each nested call sets IsBusy to false on return, so IsBusy is already
        /// false when an outer call finishes.
        /// </summary>
        private async Task ExecutePageOperation(Operation operation)
        {
            IsBusy = true;

            TelnezoClient client = TelnezoClientFactory.Client;
            // Every later page is fetched through GetActivityAsync with the cursor, whichever
            // criteria loaded the first page.
            ActivityResponse mediaInfosResponse = await client.GetActivityAsync(operation);

            HandleResponse(mediaInfosResponse);

            if (mediaInfosResponse != null && mediaInfosResponse.IsSuccess && IsEmptyNotifications && HasNextPage)
            {
                await ExecutePageOperation(nextOperation);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Appends the response's activities and updates the paging flags and cursor. A null or
        /// failed response leaves the list, flags and cursor untouched.
        /// </summary>
        private void HandleResponse(ActivityResponse response)
        {
            if (response != null)
            {
                if (!response.IsSuccess)
                {
                    return;
                }

                foreach (Activity activity in response.Activities)
                {
                    ActivityViewModel current = new ActivityViewModel(activity, navService, resourcesService);
                    // Recording activities are dropped, so a page can add fewer items than it
                    // returned, or none at all.
                    if (current.ActivityType != ActivityTypes.Recording) {
                        Notifications.Add(current);
                    }
                }

                if (response.Next != null)
                {
                    HasNextPage = true;
                    nextOperation = response.Next;
                }
                else
                {
                    HasNextPage = false;
                }

                if (response.Prev != null)
                {
                    HasPrevPage = true;
                }
                else
                {
                    HasPrevPage = false;
                }

                // The check counts the whole collection, so once any earlier page added an item,
                // later pages with only recordings no longer trigger automatic fetching.
                if (Notifications.Count == 0)
                {
                    IsEmptyNotifications = true;
                }
                else
                {
                    IsEmptyNotifications = false;
                }

                // This tries to fetch the next page when everything seen so far was filtered out.
                // The call only goes through if IsBusy is false at this point; the loaders, which
                // hold IsBusy, fetch that page themselves.
                if (IsEmptyNotifications)
                {
                    if (HasNextPage)
                    {
                        NextPageCommandExecute();
                    }
                }
            }
        }

        /// <summary>
        /// The IsBusy check keeps a tap during a load from starting a second overlapping fetch.
        /// With no next page, the command does nothing.
        /// </summary>
        private async void NextPageCommandExecute()
        {
            if (!IsBusy && HasNextPage)
            {
                IsBusy = true;

                await ExecutePageOperation(nextOperation);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Does nothing if no navigation service was supplied.
        /// </summary>
        private void CameraCommandExecute()
        {
            if (navService != null)
            {
                navService.NavigateToRecorder(false);
            }
        }
    }
}
