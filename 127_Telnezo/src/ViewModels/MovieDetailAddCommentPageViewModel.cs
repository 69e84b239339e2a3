/*
 * Backs a page where the user writes a comment for a movie. OnNavigatedTo takes the movie id from
 * the navigation parameters. When the text is not blank and the connection check passes, the
 * add-comment command calls GetRandomClipAsync with that id, then passes the returned value and
 * the message to AddComment. Success, or a not-found result from either call, navigates back when
 * the navigation service allows it; other failures show a message box, which by default also
 * navigates back. While the requests run, IsBusy is set and the command reports it cannot execute,
 * so repeated taps do not start a second submission.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Tasks;
using Telnezo.Api;
using Telnezo.Api.Response;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.ViewModels.DesignData;
using Telnezo.Resources;

namespace Telnezo.ViewModels
{
    public class MovieDetailAddCommentPageViewModel : VMBasePage
    {
        /// <summary>
        /// May be null; every navigation step below checks it and CanGoBack before navigating back.
        /// </summary>
        private INavigationService navService;
        /// <summary>
        /// Set only in OnNavigatedTo; stays null if the parameters never carried the movie id key.
        /// </summary>
        private string movieID;
        #region Properties

        private string message = String.Empty;
        /// <summary>
        /// Comment text bound to the page; it is checked only for blank or whitespace content, not
        /// trimmed, before being sent.
        /// </summary>
        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                this.RaisePropertyChanged("Message");
            }
        }

        #endregion

        #region Commands

        private DelegateCommand addCommentCommand;
        public ICommand AddCommentCommand
        {
            get
            {
                return this.addCommentCommand;
            }
        }

        #endregion

        #region Construction

        public MovieDetailAddCommentPageViewModel(INavigationService navService)
        {
            this.navService = navService;

            // CanExecute is tied to IsBusy, so the command is disabled while a submission is in
            // progress.
            this.addCommentCommand = new DelegateCommand(this.AddCommentCommandExecute, this.AddCommentCommandCanExecute);
        }

        #endregion

        public override void OnNavigatedTo(NavigationEventArgs e, System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            base.OnNavigatedTo(e, dictionary);

            // Without the key the field keeps its earlier value, which is null on the first
            // navigation.
            if (dictionary.ContainsKey(AppResources.MovieIDKey))
            {
                this.movieID = dictionary[AppResources.MovieIDKey];
            }
        }

        #region Command Functions

        private bool AddCommentCommandCanExecute()
        {
            return !this.IsBusy;
        }

        private async void AddCommentCommandExecute()
        {
            // Returns before IsBusy is set, so a failed check leaves the command enabled.
            if (!this.CheckConnection(true, false)) return;

            this.IsBusy = true;
            // Bound controls re-query CanExecute only after this notification.
            this.addCommentCommand.RaiseCanExecuteChanged();

            if (!String.IsNullOrWhiteSpace(this.Message))
            {
                var vClient = TelnezoClientFactory.Client;

                // The first call uses the movie id, and its Value, not the id itself, is what
                // AddComment receives.
                var movieInfoResponse = await vClient.GetRandomClipAsync(this.movieID);
                if (movieInfoResponse.IsSuccess == true)
                {
                    var response = await vClient.AddComment(movieInfoResponse.Value, this.Message);
                    if (response.IsSuccess == true)
                    {
                        if (this.navService != null && this.navService.CanGoBack)
                        {
                            this.navService.NavigateBack();
                        }
                    }
                    else
                    {
                        switch (response.Reason)
                        {
                            // Shows the authentication message, then ShowMessageBox's default
                            // goBack navigates back.
                            case AddCommentStatusCodes.NotAurhorized:
                                this.ShowMessageBox(AppResources.ErrorAuthenticationRequired);
                                break;
                            // A not-found result goes back without showing any message.
                            case AddCommentStatusCodes.NotFound:
                                if (this.navService != null && this.navService.CanGoBack)
                                {
                                    this.navService.NavigateBack();
                                }
                                break;
                            default:
                                this.ShowMessageBox(AppResources.UnknownServerError);
                                break;
                        }
                    }
                }
                else
                {
                    switch (movieInfoResponse.Reason)
                    {
                        case MovieInfoStatusCodes.NotAurhorized:
                            this.ShowMessageBox(AppResources.ErrorAuthenticationRequired);
                            break;
                        case MovieInfoStatusCodes.NotFound:
                            if (this.navService != null && this.navService.CanGoBack)
                            {
                                this.navService.NavigateBack();
                            }
                            break;
                        case MovieInfoStatusCodes.BadRequest:
                            this.ShowMessageBox(AppResources.ErrorMissingMovie);
                            break;
                        default:
                            this.ShowMessageBox(AppResources.UnknownServerError);
                            break;
                    }                    
                }
            }
            else
            {
                // goBack is false here so the user stays on the page to type a comment.
                this.ShowMessageBox(AppResources.AddCommentEmptyMessage, false);
            }

            // Reached on every path past the connection check, re-enabling the command together
            // with the next line.
            this.IsBusy = false;
            this.addCommentCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Shows a modal OK box with the page's title, then, once it is dismissed, navigates back
        /// unless goBack is false or going back is impossible.
        /// </summary>
        private void ShowMessageBox(string message, bool goBack = true)
        {
            MessageBox.Show(message, AppResources.AddCommentPageMessageBoxTitle, MessageBoxButton.OK);
            if (this.navService != null && this.navService.CanGoBack)
            {
                if (goBack)
                {
                    this.navService.NavigateBack();
                }
            }
        }

        #endregion
    }
}
