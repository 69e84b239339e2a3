/*
 * Wraps a user card model for display and passes most properties straight through to it. It also
 * offers follow and unfollow commands that call the shared client. On a successful call it updates
 * IsFollowedByLoggedInUser on the model and broadcasts a FollowsChangedMessage through the default
 * messenger; on failure it may show an error text, depending on a connection check. Replacing
 * Model raises a change notification only for Model itself, so the pass-through properties are not
 * announced again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Telnezo.Api.Model;
using Telnezo.Api.Response;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common.Controllers;
using Telnezo.Common.Messages;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using TelnezoClient = Telnezo.Api.TelnezoClient;

namespace Telnezo.ViewModels
{
    public class UserCardViewModel : VMBase
    {
        private UserCard model;
        private DelegateCommand followCommand;
        private DelegateCommand unFollowCommand;

        public UserCardViewModel(UserCard model)
        {
            // The model is held by reference, so later edits to this UserCard object show through
            // every getter.
            this.model = model;
            followCommand = new DelegateCommand(FollowCommandExecute);
            unFollowCommand = new DelegateCommand(UnFollowCommandExecute, UnFollowCommandCanExecute);

        }

        #region Properties

        public UserCard Model
        {
            get { return model; }
            set
            {
                model = value;
                RaisePropertyChanged("Model");
            }
        }

        /// <summary>
        /// Returns the same value as DisplayName, read from the model on each access.
        /// </summary>
        public string ProfileName
        {
            get { return DisplayName; }
        }

        public int Likes
        {
            get { return model.Likes; }
        }

        /// <summary>
        /// The account whose display name matches "telnezo" in any letter case is never offered
        /// unfollow; a null DisplayName would throw here.
        /// </summary>
        public Visibility CanBeUnfollowed
        {
            get
            {
                if (model.DisplayName.ToLowerInvariant().Equals("telnezo"))
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;

            }
        }

        public ICommand FollowCommand
        {
            get { return followCommand; }
        }

        public ICommand UnFollowCommand
        {
            get { return unFollowCommand; }
        }

        public string Id
        {
            get { return model.Id; }
        }
        public string Avatar
        {
            get { return model.AvatarUrl; }
        }
        public string DisplayName
        {
            get { return model.DisplayName; }

        }
        public bool IsBlockedByLoggedInUser
        {
            get { return model.IsBlockedByLoggedInUser; }
        }
        /// <summary>
        /// The private setter writes into the shared model object, so any other holder of the same
        /// UserCard sees the new follow state.
        /// </summary>
        public bool IsFollowedByLoggedInUser
        {
            get { return model.IsFollowedByLoggedInUser; }
            private set
            {
                model.IsFollowedByLoggedInUser = value;
                RaisePropertyChanged("IsFollowedByLoggedInUser");
            }
        }
        public string LargeAvatar
        {
            get { return model.LargeAvatarUrl; }
        }
        public string Name
        {
            get { return model.Name; }
        }
        public int Followees
        {
            get { return model.Followees; }
        }
        public int Followers
        {
            get { return model.Followers; }
        }
        public bool IsSelf
        {
            get { return this.Model.Observer == UserCardObserver.Self; }
        }
        public int Movies
        {
            get { return model.Movies; }
        }

        #endregion

        #region Commands

        private async void UnFollowCommandExecute()
        {

            // This guard makes a tap on a user who is not followed do nothing, and no request is
            // sent.
            if (IsFollowedByLoggedInUser)
            {
                FollowResponse followResponse = await TelnezoClientFactory.Client.UnFollow(model);
                if (followResponse.IsSuccess)
                {
                    this.IsFollowedByLoggedInUser = false;
                    // Follow and unfollow both send the message with true, so a receiver cannot
                    // tell the direction from it.
                    Messenger.Default.Send<FollowsChangedMessage>(new FollowsChangedMessage(true));
                }
                else
                {
                    HandleFollowError(followResponse.Reason);
                }
            }
        }


        /// <summary>
        /// Always returns true, so the command is never disabled; the check on the current follow
        /// state happens inside the execute method instead.
        /// </summary>
        private bool UnFollowCommandCanExecute()
        {
            return true;
        }

        private async void FollowCommandExecute()
        {

            // Mirrors the unfollow guard: no request goes out for a user who is already followed.
            if (!IsFollowedByLoggedInUser)
            {
                FollowResponse followResponse = await TelnezoClientFactory.Client.Follow(model);

                if (followResponse.IsSuccess)
                {
                    this.IsFollowedByLoggedInUser = true;
                    Messenger.Default.Send<FollowsChangedMessage>(new FollowsChangedMessage(true));

                }
                else
                {
                    HandleFollowError(followResponse.Reason);
                }

            }
        }

        #endregion

        /// <summary>
        /// Every failure reason leads to the same text, which is shown only when
        /// CheckConnection(true, false) returns true.
        /// </summary>
        private void HandleFollowError(FollowStatusCodes followStatusCodes)
        {
            if (CheckConnection(true, false))
            {
                MessageBox.Show(AppResources.FollowErrorText);
            }
        }
    }
}
