/*
 * Backs the add-friends options page by exposing four commands, one per option. Each command only
 * asks the navigation service to open another page. Three of them open the same contacts page and
 * differ only in the AddFriendsOptions value they pass, cast to int. The fourth opens the invite
 * page. The navigation service given to the constructor is the only state the commands share.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;
using Telnezo.Common.Enums;
using Telnezo.Common.Exceptions;
using Telnezo.Common.Model;
using Telnezo.Common.Requests.User;
using Telnezo.Common.ServicesDefinition.Communication;
using Telnezo.Common.ServicesDefinition.Dispatcher;
using Telnezo.Common.ServicesDefinition.FileCache;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ViewModels.Animations;
using Telnezo.Common.ViewModels.Base;
using Telnezo.ViewModels.Base;
using Windows.Storage;

namespace Telnezo.ViewModels
{
    public class AddFriendsOptionsPageViewModel : VMBasePage
    {
        private INavigationService navService;
        private DelegateCommand suggestedCommand;
        private DelegateCommand findFacebookCommand;
        private DelegateCommand findContactsCommand;
        private DelegateCommand inviteContactsCommand;

        public AddFriendsOptionsPageViewModel(INavigationService navService)
        {
            this.navService = navService;

            // Each command is created once here and handed out by a read-only property, so
            // bindings always receive the same instance.
            suggestedCommand = new DelegateCommand(SuggestedCommandExecute);
            findFacebookCommand = new DelegateCommand(FindFacebookCommandExecute);
            findContactsCommand = new DelegateCommand(FindContactsCommandExecute);
            inviteContactsCommand = new DelegateCommand(InviteContactsCommandExecute);
        }

        public System.Windows.Input.ICommand SuggestedCommand
        {
            get
            {
                return suggestedCommand;
            }
        }

        public System.Windows.Input.ICommand FindFacebookCommand
        {
            get
            {
                return findFacebookCommand;
            }
        }

        public System.Windows.Input.ICommand FindContactsCommand
        {
            get
            {
                return findContactsCommand;
            }
        }

        public System.Windows.Input.ICommand InviteContactsCommand
        {
            get
            {
                return inviteContactsCommand;
            }
        }

        private void InviteContactsCommandExecute()
        {
            // Unlike the other three commands, this one passes no option and goes to a separate
            // invite page.
            navService.NavigateToAddFriendsInvitePage();
        }

        private void FindContactsCommandExecute()
        {
            // The option is passed as an int rather than as the enum type, so only the numeric
            // value of AddFriendsOptions reaches the contacts page.
            navService.NavigateToAddFriendsContactsPage((int)AddFriendsOptions.MyContacts);
        }

        private void FindFacebookCommandExecute()
        {
            navService.NavigateToAddFriendsContactsPage((int)AddFriendsOptions.Facebook);
        }

        private void SuggestedCommandExecute()
        {
            navService.NavigateToAddFriendsContactsPage((int)AddFriendsOptions.Suggested);
        }
    }
}
