/*
 * Code-behind for a panorama page showing one movie: it registers for messenger messages and
 * builds the application bar buttons on each navigation, then refills the bar whenever the
 * panorama selection changes. The view model's PropertyChanged events keep the bar, the map and
 * the list positions in step with loaded data. User actions (like, comment, remix, share, privacy,
 * delete, follow, map tap) are passed as view-model commands to ExecuteCommand. Horizontal flicks
 * step through the MovieDetailVisualStates values, and the visual-state message sets the position
 * the next flick starts from.
 */
using GalaSoft.MvvmLight.Messaging;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Telnezo.Common.Controllers;
using Telnezo.Controllers;
using Telnezo.Data;
using Telnezo.Resources;
using Telnezo.ViewModels;
using Telnezo.Api;
using Telnezo.Controls;

namespace Telnezo.Pages
{
    public partial class MovieDetailPage : PageBasedView
    {
        /// <summary>
        /// Angle tolerance in degrees for a flick to count as horizontal: with 15, angles above 345
        /// or below 15 count as one direction and angles between 165 and 195 count as the other.
        /// </summary>
        private float freeDegree = 15f;
        /// <summary>
        /// Minimum horizontal flick speed in either direction. With 500, a flick at -600 qualifies
        /// and one at 400 is ignored.
        /// </summary>
        private float sensibility = 500f;
        private Telnezo.ViewModels.MovieDetailPageViewModel viewModel;
        private ApplicationBarMenuItem privacyButton;
        private ApplicationBarIconButton shareButton;
        private ApplicationBarIconButton acceptCommentButton;
        private ApplicationBarIconButton commentsButton;
        private ApplicationBarIconButton likesButton;
        private ApplicationBarIconButton relatedButton;
        private ApplicationBarIconButton remixesAppButton;
        private ApplicationBarMenuItem deleteMenuItem;
        
        /// <summary>
        /// Last applied visual state, set by the messenger or by flicks. Flick stepping starts from
        /// this value.
        /// </summary>
        private MovieDetailVisualStates currentVisualState;


        public MovieDetailPage()
        {
            InitializeComponent();
            viewModel = DataContext as MovieDetailPageViewModel;
            // Subscribed once for the page's own view model, so returning to the page adds no
            // other handler and changes made while away still reach the page.
            viewModel.PropertyChanged += OnPropertyChanged;
        }

        private void PanoContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          UpdateAppBar();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Movie details page");
            // Both registrations are made again on every arrival and are dropped when leaving, so
            // the page receives messages only while shown.
            Messenger.Default.Register<MovieDetailVisualStates>(this, VisualStateChanged);
            Messenger.Default.Register<PrivacyLevel>(this, OnPrivacyLevelChange);
            PanoContainer.SelectionChanged += PanoContainer_SelectionChanged;
            // Buttons are rebuilt before UpdateAppBar runs, because UpdateAppBar adds these fields
            // to the bar. OnPrivacyLevelChange also relies on privacyButton existing.
            GenerateAppBarButtons();
            UpdateAppBar();
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Sets the menu text to the opposite action: a public movie offers "make private" and any
        /// other level offers "make public".
        /// </summary>
        private void OnPrivacyLevelChange(Telnezo.Api.PrivacyLevel privacy)
        {
            if (privacy == PrivacyLevel.Public)
            {
                //If it's public, let the user know that they can make it private
                privacyButton.Text = AppResources.MakePrivateText;
            }
            else
            {
                //Otherwise, let them know they can make it public
                privacyButton.Text = AppResources.MakePublicText;
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // The PrivacyLevel handler is unregistered here by handler, and everything is
            // unregistered again in OnNavigatedFrom. The PropertyChanged subscription made in
            // the constructor is kept for the page's life.
            Messenger.Default.Unregister<MovieDetailVisualStates>(this);
            Messenger.Default.Unregister<PrivacyLevel>(this, OnPrivacyLevelChange);
            PanoContainer.SelectionChanged -= PanoContainer_SelectionChanged;
            base.OnNavigatingFrom(e);
        }

        private void GenerateAppBarButtons()
        {
            // Created with no text or click handler. AddPrivacyButton supplies both once VideoInfo
            // shows the user owns the movie.
            privacyButton = new ApplicationBarMenuItem();
            remixesAppButton = new ApplicationBarIconButton()
            {
                IconUri = new Uri("/Assets/AppBar/mix.png", UriKind.Relative),
                Text = AppResources.RemixesText
            };
            remixesAppButton.Click += RemixApplicationBarClick;

            shareButton = new ApplicationBarIconButton()
            {
                IconUri = new Uri("/Assets/AppBar/share.png", UriKind.Relative),
                Text = AppResources.ShareText
            };
            shareButton.Click += ShareApplicationBarClick;

            likesButton = new ApplicationBarIconButton()
            {
                IconUri = new Uri("/Assets/AppBar/like.png", UriKind.Relative),
            };
            likesButton.Click += likesButton_Click;
            // Text depends on viewModel.Likers, which must already be non-null when navigation
            // reaches this point.
            likesButton.Text = GetLikeUnLikeText();
            deleteMenuItem = new ApplicationBarMenuItem(AppResources.DeleteText);
            deleteMenuItem.Click += OnDeleteClick;

            acceptCommentButton = new ApplicationBarIconButton()
            {
                IconUri = new Uri("/Assets/AppBar/check.png", UriKind.Relative),
                Text = AppResources.CommentsText
            };
            acceptCommentButton.Click += acceptCommentButton_Click;
        }
        
        /// <summary>
        /// Rebuilds the icon buttons for the selected panorama item. An index below 1, including -1
        /// for no selection, shows remix, share and like. Index 1 shows share and like, plus the
        /// accept button if a comment is typed. Any higher index shows share and like. Menu items
        /// are not touched here.
        /// </summary>
        private void UpdateAppBar()
        {
          ApplicationBar.Buttons.Clear();
          
          if(PanoContainer.SelectedIndex < 1)
          {
            ApplicationBar.Buttons.Add(remixesAppButton);
            ApplicationBar.Buttons.Add(shareButton);
            ApplicationBar.Buttons.Add(likesButton);
          }
          else if(PanoContainer.SelectedIndex == 1)
          {
            ApplicationBar.Buttons.Add(shareButton);
            ApplicationBar.Buttons.Add(likesButton);
            AcceptCommentButtonUpdate();
          }
          else
          {
            ApplicationBar.Buttons.Add(shareButton);
            ApplicationBar.Buttons.Add(likesButton);
          }
          // Refreshed on every selection change so the like label follows the latest Likers list.
          likesButton.Text = GetLikeUnLikeText();
        }

        /// <summary>
        /// Creates the like button lazily if none exists, then refreshes its label the same way
        /// GenerateAppBarButtons does.
        /// </summary>
        private void GetLikesButton()
        {
            if (likesButton == null)
            {
                likesButton = new ApplicationBarIconButton()
                {
                    IconUri = new Uri("/Assets/AppBar/like.png", UriKind.Relative),
                };
                likesButton.Click += likesButton_Click;
            }

            likesButton.Text = GetLikeUnLikeText();
        }

        private string GetLikeUnLikeText()
        {
            string likeUnlikeText;
            // The user counts as a liker when any entry's Id matches the logged-in user's card Id.
            // In that case the button offers "unlike".
            if (viewModel.Likers.Where(i => i.Id == TelnezoClientFactory.CurrentUserCard.Id).Count() > 0)
            {
                //Unlike
                likeUnlikeText = AppResources.UnlikeText;
            }
            else
            {
                //liked
                likeUnlikeText = AppResources.LikeText;
            }
            return likeUnlikeText;
        }

        private void AddDeleteButton()
        {
            if (viewModel.VideoInfo == null)
                return;
            if(viewModel.VideoInfo.IsOwnedByUser)
            {
                // Compares menu texts case-insensitively so repeated VideoInfo changes do not add
                // a second delete item.
                if(!ApplicationBar.MenuItems.OfType<ApplicationBarMenuItem>().Any(a => a.Text.Equals(deleteMenuItem.Text, StringComparison.CurrentCultureIgnoreCase)))
                    ApplicationBar.MenuItems.Add(deleteMenuItem);
            }
        }

        private void likesButton_Click(object sender, EventArgs e)
        {
            // The label is switched before the command runs, so it shows the new action at once. A
            // later Likers change recomputes it from the data.
            if (viewModel.Likers.Where(i => i.Id == TelnezoClientFactory.CurrentUserCard.Id).Count() > 0)
            {
                //Unlike
                likesButton.Text = AppResources.LikeText;
                ExecuteCommand(viewModel.UnlikeMovieCommand);
            }
            else
            {
                //liked
                likesButton.Text = AppResources.UnlikeText;
                ExecuteCommand(viewModel.LikeMovieCommand);
            }
            // Moves the panorama to the likes section so the user sees the updated list.
            PanoContainer.SelectedItem = MovieDetailHeaderLikes;
        }
        private void acceptCommentButton_Click(object sender, EventArgs e)
        {
            // Taps are ignored while the view model is busy, so a comment cannot be sent twice
            // while a request is in progress.
            if (!viewModel.IsBusy)
            {
                ExecuteCommand(viewModel.AddCommentCommand);
                CommentsListBox.ScrollToFirst();
                this.CommentsListBox.Focus();   
            }
        }
        private void OnPrivacyClick(object sender, EventArgs e)
        {
            ExecuteCommand(viewModel.VideoInfo.ChangePrivacyCommand);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Removes every messenger registration for this page, covering the visual-state and
            // privacy registrations made in OnNavigatedTo.
            Messenger.Default.Unregister(this);
            base.OnNavigatedFrom(e);
        }
        private void VisualStateChanged(MovieDetailVisualStates value)
        {
          // Stored so a later flick steps from this state and not from an older one.
          currentVisualState = value;
            // Apply next movie details page visual state
          VisualStateManager.GoToState(this, currentVisualState.ToString(), true);
        }

        private void CommentApplicationBarClick(object sender, EventArgs e)
        {
            ExecuteCommand(viewModel.AddCommentCommand);
        }

        private void RemixApplicationBarClick(object sender, EventArgs e)
        {
            ExecuteCommand(viewModel.AddRemixCommand);
        }

        private void ShareApplicationBarClick(object sender, EventArgs e)
        {
            ExecuteCommand(viewModel.ShareCommand);
        }

        private void gesture_Flick_1(object sender, FlickGestureEventArgs e)
        {
            // The speed test comes first. The angle then chooses a step forward, a step back, or
            // neither, but the current state is re-applied in any case.
            if (e.HorizontalVelocity > sensibility || e.HorizontalVelocity < -sensibility)
            {
                if (e.Angle > 360f - freeDegree || e.Angle < freeDegree)
                {
                  // Stepping past the enum's name count wraps to CommentsPage.
                  currentVisualState++;
                  if((int)currentVisualState >= Enum.GetNames(typeof(MovieDetailVisualStates)).Count())
                    currentVisualState =  MovieDetailVisualStates.CommentsPage;
                }
                else if (e.Angle > 180f - freeDegree && e.Angle < 180f + freeDegree)
                {
                  // Stepping below zero wraps to the value whose number equals the name count
                  // minus one.
                  currentVisualState--;
                   if((int)currentVisualState < 0)
                      currentVisualState = (MovieDetailVisualStates)(Enum.GetNames(typeof(MovieDetailVisualStates)).Count() - 1);     
                }
                
                VisualStateManager.GoToState(this, currentVisualState.ToString(), true);
            }
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                // The bar is hidden while busy so its commands cannot start during a running
                // operation.
                ApplicationBar.IsVisible = !viewModel.IsBusy;
                if (!viewModel.IsBusy)
                {
                    // After loading finishes, the comments, likers and related lists are scrolled
                    // to their first item.
                    CommentsListBox.ScrollToFirst();
                    LikersListBox.ScrollToFirst();
                    RelatedListBox.ScrollToFirst();
                }
            }
            else if (e.PropertyName == "VideoInfo")
            {
                // Privacy and delete entries can only be decided once VideoInfo, with its
                // ownership flag, has arrived. Both methods return early when it is null.
                AddPrivacyButton();
                AddDeleteButton();
                myMap.Center = viewModel.VideoInfo.Coordinates;
                
            }
            else if (e.PropertyName == "UserCanRemix")
            {
                // Enables remixing only when the view model allows it for this user.
                remixesAppButton.IsEnabled = viewModel.UserCanRemix;
            }
            else if (e.PropertyName == "Likers")
            {
                likesButton.Text = GetLikeUnLikeText();
            }
        }

        private void AddPrivacyButton()
        {
            if (viewModel.VideoInfo == null)
                return;
            if (!viewModel.VideoInfo.IsOwnedByUser)
                return;
            // The privacy item is offered only while the first panorama item (index below 1) is
            // selected.
            if (viewModel.VideoInfo.IsOwnedByUser && PanoContainer.SelectedIndex < 1)
            {
                if (viewModel.VideoInfo.Privacy == PrivacyLevel.Public)
                {
                    privacyButton.Text = AppResources.MakePrivateText;
                }
                else
                {
                    privacyButton.Text = AppResources.MakePublicText;
                }

                // Detaches before subscribing so repeated loads keep a single OnPrivacyClick
                // on the item.
                privacyButton.Click -= OnPrivacyClick;
                privacyButton.Click += OnPrivacyClick;

                // Duplicates are checked by the text just assigned, compared case-insensitively.
                if (!ApplicationBar.MenuItems.OfType<ApplicationBarMenuItem>().Any(a => a.Text.Equals(privacyButton.Text, StringComparison.CurrentCultureIgnoreCase)))
                    ApplicationBar.MenuItems.Add(privacyButton);
            }
        }

        private void OnRemixesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (RelatedListBox.SelectedItem != null)
            {
                // The page is passed as the command parameter, both to CanExecute and to Execute.
                var SelectedItem = RelatedListBox.SelectedItem as VideoInfoViewModel;
                if (SelectedItem.MovieDetailCommand.CanExecute(this))
                { SelectedItem.MovieDetailCommand.Execute(this); }
                // Clearing the selection lets the same item be tapped again. The nested
                // SelectionChanged this raises sees a null SelectedItem and does nothing.
                RelatedListBox.SelectedItem = null;
            }
        }

        private void Comment_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Keeps the accept button in step with the text box and copies the text into
            // viewModel.Message, which AddCommentCommand presumably sends. The null check covers
            // any call before the constructor assigns viewModel.
            AcceptCommentButtonUpdate();
            if (viewModel != null)
            {
                viewModel.Message = CommentMessage.NormalText;
            }
        }


        private void AcceptCommentButtonUpdate()
        {
            // Adds the accept button only for non-empty text and only if it is not already on the
            // bar. Empty or null text removes it. The panorama index is not checked here.
            if (!string.IsNullOrEmpty(CommentMessage.NormalText))
            {
                if (!ApplicationBar.Buttons.Contains(acceptCommentButton))
                {
                    ApplicationBar.Buttons.Add(acceptCommentButton);
                }
            }
            else
            {
                ApplicationBar.Buttons.Remove(acceptCommentButton);
            }
        }

        private void OnDeleteClick(object sender, System.EventArgs e)
        {
            ExecuteCommand(viewModel.VideoInfo.DeleteCommand);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Sends a follow command for each contributor the logged-in user does not follow yet.
            // Items that are not UserCardViewModel are skipped, and already-followed users are
            // left alone.
            foreach (var item in ContributorsList.ItemsSource)
            {
                var contributor = item as UserCardViewModel;
                if (contributor != null)
                {
                    if (!contributor.IsFollowedByLoggedInUser)
                        ExecuteCommand(contributor.FollowCommand);
                }
            }
        }

        private void myMap_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tapping the map runs the view model's nearby command.
            ExecuteCommand(viewModel.NearbyCommand);
        }

    }
}
