/*
 * Drives a password reset page. The user types a user name and confirms a dialog, and then the
 * remote client is asked to reset the password for that name. IsBusy is set for the whole request.
 * On success a confirmation is shown and the page goes back. An unknown user shows an error. If
 * operations are unavailable, or any exception is thrown, the no-connection page is opened. A
 * second command just clears the user name.
 */
using System;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.Controllers;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Api;

namespace Telnezo.Common.ViewModels
{
    public class ResetPageViewModel : VMBasePage
    {
        #region Internal fields
        private INavigationService navService;
        private IResourcesService resourcesService;
        private IUIMessagesService msgService;

        private DelegateCommand resetCommand;
        private DelegateCommand cleanUserNameCommand;
        private string userName;
        #endregion

        public ResetPageViewModel(INavigationService navService, IResourcesService resourcesService, IUIMessagesService msgService)
        {
            this.navService = navService;
            this.resourcesService = resourcesService;
            this.msgService = msgService;

            this.resetCommand = new DelegateCommand(ResetCommandExecute);
            this.cleanUserNameCommand = new DelegateCommand(CleanUserNameCommandExecute);
        }

        /// <summary>
        /// Clearing goes through the property so the bound text box is updated too.
        /// </summary>
        private void CleanUserNameCommandExecute()
        {
            this.UserName = string.Empty;
        }

        public string UserName
        {
            get { return this.userName; }
            set
            {
                this.userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public DelegateCommand ResetCommand
        {
            get { return this.resetCommand; }
        }
        public DelegateCommand CleanUserNameCommand
        {
            get { return this.cleanUserNameCommand; }
        }


        /// <summary>
        /// This is async void because it is a command handler, so exceptions from the awaited calls
        /// are caught inside rather than passed to the caller. An empty or null user name does
        /// nothing at all.
        /// </summary>
        private async void ResetCommandExecute()
        {
            //Check that the user has typed a user name
            if (!string.IsNullOrEmpty(this.UserName))
                {
                    // Nothing is sent unless this dialog returns true. This call passes true as
                    // the last argument, while the plain notices below pass false.
                    if (this.msgService.ShowMessage(this.resourcesService.GetResourceKeyContent("ResetPasswordDialogText"), this.resourcesService.GetResourceKeyContent("ResetPasswordCaption"), true))
                    {
                        this.IsBusy = true;
                        try
                        {

                        // The factory is initialised on every reset before Client is read. Any
                        // exception here or in the reset call reaches the catch below and is
                        // treated as a lost connection.
                        await TelnezoClientFactory.InitializeAsync();
                        TelnezoClient client = TelnezoClientFactory.Client;

                        if (client.AreOperationsAvailable)
                        {
                            // The field holds the same value as the UserName property, which was
                            // checked as non-empty above.
                            bool result = await client.ResetPasswordAsync(this.userName);

                            if (result)
                            {
                                this.msgService.ShowMessage(this.resourcesService.GetResourceKeyContent("ResetPasswordOKDialog"), this.resourcesService.GetResourceKeyContent("ResetPasswordOKCaption"), false);
                                // The page goes back only after the success dialog has been shown.
                                this.navService.NavigateBack();
                            }
                            else
                                this.msgService.ShowMessage(this.resourcesService.GetResourceKeyContent("LoginErrorUserNotFound"), "", false);
                        }
                        else
                        {
                            this.navService.NavigateToNoConnection();
                        }



                        }
                        catch (Exception)
                        {
                            this.navService.NavigateToNoConnection();
                        }
                        finally
                        {
                            // The finally block clears the busy flag on every path, including
                            // after an exception has redirected to the no-connection page.
                            this.IsBusy = false;
                        }
                    }
                }
        }
    }
}
