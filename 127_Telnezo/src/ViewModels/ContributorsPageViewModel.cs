/*
 * Shows contributor cards handed over from an earlier page and offers a shortcut to the recorder.
 * The cards come from transient state under a fixed key. They are read only on a new forward
 * navigation, so returning to the page adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Telnezo.Api.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.ViewModels
{
    public class ContributorsPageViewModel : VMBasePage
    {
        #region Private Members

        private ITransientStateService transientService;

        private INavigationService navService;

        private DelegateCommand cameraCommand;
        public ICommand CameraCommand
        {
            get
            {
                return cameraCommand;
            }
        }

        private ObservableCollection<UserCardViewModel> contributors;
        public ObservableCollection<UserCardViewModel> Contributors
        {
            get
            {
                return contributors;
            }
        }
        
        #endregion

        public ContributorsPageViewModel(ITransientStateService transientService, INavigationService navService)
        {
            // The collection is created once here and exposed without a setter, so loads add to
            // this instance rather than replacing it.
            contributors = new ObservableCollection<UserCardViewModel>();
            this.transientService = transientService;
            this.navService = navService;
            cameraCommand = new DelegateCommand(CameraCommandExecute);
        }

        private void CameraCommandExecute()
        {
            navService.NavigateToRecorder(false);
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            base.OnNavigatedTo(e, dictionary);

            // Back navigation keeps the existing items, and loading again here would add each card
            // a second time.
            if (e.NavigationMode == Common.Model.EventArgs.NavigationMode.New)
            {
                //Get back the users
                var transientUsersData = transientService.Load<IList<UserCard>>("contributorsKey");
                // Each stored card gets its own view model, added in the stored order.
                foreach (var item in transientUsersData)
                {
                    Contributors.Add(new UserCardViewModel(item));
                }
            }
        }
    }
}
