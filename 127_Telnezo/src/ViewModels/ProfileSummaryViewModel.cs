/*
 * Backs a profile page that shows one user's card and four paged lists: the user's movies, liked
 * movies, followers and followees. On navigation it reads a profile id from the query dictionary
 * and fetches that user. It then loads the first page of each list. The Next*Command handlers
 * append later pages, using the cursor operation returned with the previous page. Each list has a
 * loading flag, which blocks overlapping fetches and feeds IsSectionLoading, and a loaded flag,
 * which makes later passes skip lists already fetched. Follow and unfollow replace the card with
 * the server's result, and a FollowsChangedMessage received while the page is shown refreshes the
 * card's follow counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Api.Response;
using Telnezo.Common.Controllers;
using Telnezo.Common.Enums;
using Telnezo.Common.Messages;
using Telnezo.Common.Messages.Tokens;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.MixPanel;
using User = Telnezo.Api.Model.UserCard;

namespace Telnezo.ViewModels
{
    public class ProfileSummaryViewModel : VMBasePage
    {
        /// <summary>
        /// Page size for the first movies and likes requests; the followers and followees first
        /// pages ask for a fixed 30 instead.
        /// </summary>
        private const int MOVIELIMIT = 36;
        private readonly INavigationService navService;
        private readonly ITransientStateService transientService;
        private readonly IResourcesService resourcesService;
        private readonly IMixpanelService _mixService;

        private readonly DelegateCommand editCommand;
        private readonly DelegateCommand moviesCommand;
        private readonly DelegateCommand myLikesCommand;
        private readonly DelegateCommand followersCommand;
        private readonly DelegateCommand followingCommand;
        private readonly DelegateCommand followCommand;
        private readonly DelegateCommand unFollowCommand;
        private readonly DelegateCommand cameraCommand;
        private readonly DelegateCommand searchCommand;
        private readonly DelegateCommand addFriendCommand;
        private readonly DelegateCommand nextMoviesCommand;
        private readonly DelegateCommand nextLikesCommand;
        private readonly DelegateCommand nextFollowersCommand;
        private readonly DelegateCommand nextFolloweesCommand;
        private readonly DelegateCommand activityCommand;
        private readonly DelegateCommand moreVideosCommand;
        private readonly DelegateCommand movieDetailCommand;
        private readonly DelegateCommand settingsCommand;

        /// <summary>
        /// Starts as Movies in the constructor; any change made through Section reruns
        /// UpdateSection.
        /// </summary>
        private ProfileSection profileSection;
        private UserCardViewModel userCard;
        private bool isLoggedUser;
        private bool notTelnezoUser;

        private bool isFollowedByLoggedInUser;
        /// <summary>
        /// The loading flags are true only while that list's request is in flight; Get* and Next*
        /// handlers set them through the private properties so IsSectionLoading is notified.
        /// </summary>
        private bool isMoviesLoading;
        private bool isMyLikesLoading;
        private bool isFollowersLoading;
        private bool isFolloweesLoading;
        /// <summary>
        /// The loaded flags are set only after a successful first-page fetch and are cleared on
        /// every OnNavigatedTo; a failed fetch leaves them false so the next UpdateSection retries.
        /// </summary>
        private bool isMoviesLoaded;
        private bool isMyLikesLoaded;
        private bool isFollowersLoaded;
        private bool isFolloweesLoaded;

        private ObservableCollection<UserCardViewModel> followers;
        private ObservableCollection<UserCardViewModel> followees;
        private ObservableCollection<VideoInfoViewModel> movies;
        private ObservableCollection<VideoInfoViewModel> myLikes;

        /// <summary>
        /// Cursors for the next page of each list, taken from Next of the last successful response;
        /// null means no further page, and the matching Next*Command then returns at once. A failed
        /// request also resets its cursor to null.
        /// </summary>
        private Operation nextMoviesOperation;
        private Operation nextMyLikesOperation;
        private Operation nextFolloweesOperation;
        private Operation nextFollowersOperation;

        /// <summary>
        /// Mirrors of whether each cursor is non-null, exposed through the HasNext* properties for
        /// binding.
        /// </summary>
        private bool hasNextMovies;
        private bool hasNextLikes;
        private bool hasNextFollowers;
        private bool hasNextFollowees;

        public ProfileSummaryViewModel(INavigationService navService, ITransientStateService transientService,
                                       IResourcesService resourcesService, IMixpanelService mixService)
        {
            this.navService = navService;
            this.transientService = transientService;
            this.resourcesService = resourcesService;
            _mixService = mixService;

            editCommand = new DelegateCommand(EditCommandExecute);
            moviesCommand = new DelegateCommand(MoviesCommandExecute);
            followersCommand = new DelegateCommand(FollowersCommandExecute);
            followingCommand = new DelegateCommand(FollowingCommandExecute);
            followCommand = new DelegateCommand(FollowCommandExecute);
            unFollowCommand = new DelegateCommand(UnFollowCommandExecute);
            cameraCommand = new DelegateCommand(CameraCommandExecute);
            searchCommand = new DelegateCommand(SearchCommandExecute);
            addFriendCommand = new DelegateCommand(AddFriendCommandExecute);

            nextMoviesCommand = new DelegateCommand(NextMoviesCommandExecute);
            nextLikesCommand = new DelegateCommand(NextLikesCommandExecute);
            nextFollowersCommand = new DelegateCommand(NextFollowersCommandExecute);
            nextFolloweesCommand = new DelegateCommand(NextFolloweesCommandExecute);

            myLikesCommand = new DelegateCommand(MyLikesCommandExecute);
            activityCommand = new DelegateCommand(ActivityCommandExecute);
            moreVideosCommand = new DelegateCommand(MoreVideosExecute);
            movieDetailCommand = new DelegateCommand(MovieDetailCommandExecute);
            settingsCommand = new DelegateCommand(SettingsDetailCommandExecute);

            profileSection = ProfileSection.Movies;
            followers = new ObservableCollection<UserCardViewModel>();
            followees = new ObservableCollection<UserCardViewModel>();
            movies = new ObservableCollection<VideoInfoViewModel>();
            myLikes = new ObservableCollection<VideoInfoViewModel>();
        }

        public bool HasNextMovies
        {
            get { return hasNextMovies; }
            set
            {
                hasNextMovies = value;
                RaisePropertyChanged("HasNextMovies");
            }
        }

        public bool HasNextFollowees
        {
            get { return hasNextFollowees; }
            set
            {
                hasNextFollowees = value;
                RaisePropertyChanged("HasNextFollowees");
            }
        }

        public bool HasNextLikes
        {
            get { return hasNextLikes; }
            set
            {
                hasNextLikes = value;
                RaisePropertyChanged("HasNextLikes");
            }
        }

        public bool HasNextFollowers
        {
            get { return hasNextFollowers; }
            set
            {
                hasNextFollowers = value;
                RaisePropertyChanged("HasNextFollowers");
            }
        }

        /// <summary>
        /// The setter runs UpdateSection before raising the change. UpdateSection loads every list
        /// not yet loaded, not only the selected one, so a switch only fetches what is still
        /// missing.
        /// </summary>
        public ProfileSection Section
        {
            get { return profileSection; }
            private set
            {
                profileSection = value;
                UpdateSection();
                RaisePropertyChanged("Section");
            }
        }

        public ObservableCollection<UserCardViewModel> Followers
        {
            get { return followers; }
        }

        public ObservableCollection<UserCardViewModel> Followees
        {
            get { return followees; }
        }

        public ObservableCollection<VideoInfoViewModel> Movies
        {
            get { return movies; }
        }

        public ObservableCollection<VideoInfoViewModel> MyLikes
        {
            get { return myLikes; }
        }

        public ICommand EditCommand
        {
            get { return editCommand; }
        }

        public ICommand MoviesCommand
        {
            get { return moviesCommand; }
        }

        public ICommand CameraCommand
        {
            get { return cameraCommand; }
        }

        public ICommand SearchCommand
        {
            get { return searchCommand; }
        }

        public ICommand AddFriendCommand
        {
            get { return addFriendCommand; }
        }

        public ICommand MyLikesCommand
        {
            get { return myLikesCommand; }
        }

        public ICommand FollowersCommand
        {
            get { return followersCommand; }
        }

        public ICommand FollowCommand
        {
            get { return followCommand; }
        }

        public ICommand UnFollowCommand
        {
            get { return unFollowCommand; }
        }

        public ICommand FollowingCommand
        {
            get { return followingCommand; }
        }

        public ICommand NextMoviesCommand
        {
            get { return nextMoviesCommand; }
        }

        public ICommand NextLikesCommand
        {
            get { return nextLikesCommand; }
        }

        public ICommand NextFollowersCommand
        {
            get { return nextFollowersCommand; }
        }

        public ICommand NextFolloweesCommand
        {
            get { return nextFolloweesCommand; }
        }

        public ICommand ActivityCommand
        {
            get { return activityCommand; }
        }

        public ICommand SettingsCommand
        {
            get { return settingsCommand; }
        }

        public ICommand MoreVideosCommand
        {
            get { return moreVideosCommand; }
        }

        public ICommand MovieDetailCommand
        {
            get { return movieDetailCommand; }
        }

        /// <summary>
        /// Computed from the four loading fields; it has no setter, so each private loading
        /// property below raises its change notification.
        /// </summary>
        public bool IsSectionLoading
        {
            get { return (isMoviesLoading || isMyLikesLoading || isFollowersLoading || isFolloweesLoading); }
        }

        /// <summary>
        /// Raises the change for IsSectionLoading rather than for itself, because only the combined
        /// flag is bound.
        /// </summary>
        private bool IsMoviesLoading
        {
            get { return isMoviesLoading; }
            set
            {
                isMoviesLoading = value;
                RaisePropertyChanged("IsSectionLoading");
            }
        }

        private bool IsMyLikesLoading
        {
            get { return isMyLikesLoading; }
            set
            {
                isMyLikesLoading = value;
                RaisePropertyChanged("IsSectionLoading");
            }
        }

        private bool IsFollowersLoading
        {
            get { return isFollowersLoading; }
            set
            {
                isFollowersLoading = value;
                RaisePropertyChanged("IsSectionLoading");
            }
        }

        private bool IsFolloweesLoading
        {
            get { return isFolloweesLoading; }
            set
            {
                isFolloweesLoading = value;
                RaisePropertyChanged("IsSectionLoading");
            }
        }

        /// <summary>
        /// The setter reads IsFollowedByLoggedInUser from the new card, so the value must not be
        /// null. Assigning a card therefore also refreshes the follow state shown on the page.
        /// </summary>
        public UserCardViewModel UserCard
        {
            get { return userCard; }
            private set
            {
                userCard = value;
                IsFollowedByLoggedUser = UserCard.IsFollowedByLoggedInUser;

                RaisePropertyChanged("UserCard");
            }
        }

        public bool IsFollowedByLoggedUser
        {
            get { return isFollowedByLoggedInUser; }
            private set
            {
                isFollowedByLoggedInUser = value;
                RaisePropertyChanged("IsFollowedByLoggedUser");
            }
        }

        public bool IsLoggedUser
        {
            get { return isLoggedUser; }
            set
            {
                isLoggedUser = value;
                RaisePropertyChanged("IsLoggedUser");
            }
        }

        public bool NotTelnezoUser
        {
            get { return notTelnezoUser; }
            set
            {
                notTelnezoUser = value;
                RaisePropertyChanged("NotTelnezoUser");
            }
        }

        /// <summary>
        /// Entry point for each visit: checks connectivity, resets the lists, loads the requested
        /// user, starts loading the lists, then subscribes to follow changes.
        /// </summary>
        public async override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            base.OnNavigatedTo(e, dictionary);

            // Without a connection it returns before IsBusy is set and before the lists are
            // cleared, so nothing is reset or loaded.
            if (!CheckConnection(progressBar: true, forceNavigation: true))
            {
                return;
            }

            IsBusy = true;

            // Clearing the lists and the loaded flags lets a reused instance show a different
            // profile. Without this, UpdateSection would skip the lists and show the previous
            // user's data.
            followers.Clear();
            followees.Clear();
            myLikes.Clear();
            movies.Clear();

            isMoviesLoaded = false;
            isMyLikesLoaded = false;
            isFollowersLoaded = false;
            isFolloweesLoaded = false;

            // Without the key, UserCard keeps whatever card this instance already holds, and
            // UpdateSection loads the lists for that card.
            if (dictionary.ContainsKey(AppResources.ProfileIdKey))
            {
                string receivedUserId = dictionary[AppResources.ProfileIdKey];
                // Compares against the cached current user's id. When they match, a successful
                // fetch below also replaces the cached CurrentUserCard with the fresh value.
                IsLoggedUser = receivedUserId == TelnezoClientFactory.CurrentUserCard.Id;
                if (!IsLoggedUser && UserCard != null)
                {
                    var parameters = new Dictionary<string, object> { { "User Id", UserCard.Id } };
                    await _mixService.SendEvent("Viewed Profile", parameters);
                }

                UserInfoResponse userInfoResponse =
                    await TelnezoClientFactory.Client.GetUserById(receivedUserId);

                if (userInfoResponse.IsSuccess)
                {
                    UserCard = new UserCardViewModel(userInfoResponse.Value);
                    // True unless the display name equals "telnezo", ignoring case.
                    NotTelnezoUser = !userCard.DisplayName.ToLowerInvariant().Equals("telnezo");
                    if (IsLoggedUser) TelnezoClientFactory.CurrentUserCard = userInfoResponse.Value;
                }
                else
                {
                    // On failure it shows a message and goes back before UpdateSection and before
                    // registering the handler, so no lists load and no message subscription is
                    // left behind.
                    MessageBox.Show(AppResources.ProfileErrorText);
                    navService.NavigateBack();
                    return;
                }
            }

            // UpdateSection is async void and is not awaited, so IsBusy turns false once its first
            // request is pending. Progress of the list loads is shown through IsSectionLoading
            // instead.
            UpdateSection();
            // A handler is registered on each visit and removed in OnNavigatedFrom, so the
            // registrations stay paired one per visit.
            Messenger.Default.Register<FollowsChangedMessage>(this,
                async (change) => await ReloadCurrentUserFolloweesAndFollowers());
            IsBusy = false;
        }

        /// <summary>
        /// Re-fetches the same user by the id held in the current card. It copies only Followees
        /// and Followers onto the existing model and raises UserCard so bindings re-read the
        /// counts. The follower and followee lists are not reloaded. On failure it shows a message
        /// and leaves the card unchanged.
        /// </summary>
        private async Task ReloadCurrentUserFolloweesAndFollowers()
        {
            string receivedUserId = UserCard.Model.Id;
            // Recomputes the logged-user flag against the cached current user before the request.
            IsLoggedUser = receivedUserId == TelnezoClientFactory.CurrentUserCard.Id;
            UserInfoResponse userInfoResponse =
                await TelnezoClientFactory.Client.GetUserById(receivedUserId);

            if (!userInfoResponse.IsSuccess)
            {
                MessageBox.Show(AppResources.ProfileErrorText);
                return;
            }

            // Uses the display name of the card already held, not the one just fetched.
            NotTelnezoUser = !userCard.DisplayName.ToLowerInvariant().Equals("telnezo");
            UserCard.Model.Followees = userInfoResponse.Value.Followees;
            UserCard.Model.Followers = userInfoResponse.Value.Followers;
            RaisePropertyChanged("UserCard");
        }

        public override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Unsubscribing here stops follow-change reloads for this instance once the page is
            // left.
            Messenger.Default.Unregister<FollowsChangedMessage>(this);
            base.OnNavigatedFrom(e);
        }

        private void EditCommandExecute()
        {
            // Editing is offered only on the signed-in user's own profile; SettingsCommand
            // navigates to the same page without this check.
            if (!IsLoggedUser) return;
            navService.NavigateToSettings();
        }

        private void FollowingCommandExecute()
        {
            Section = ProfileSection.Following;
        }

        private void FollowersCommandExecute()
        {
            Section = ProfileSection.Followers;
        }

        private void MoviesCommandExecute()
        {
            Section = ProfileSection.Movies;
        }

        private void MyLikesCommandExecute()
        {
            Section = ProfileSection.MyLikes;
        }

        /// <summary>
        /// Sends the shown user's model to the follow call. On success the returned user gets the
        /// current card's Likes copied in before it is wrapped. For example, a card showing 12
        /// likes still shows 12, whatever count the response carried.
        /// </summary>
        private async void FollowCommandExecute()
        {
            FollowResponse followResponse =
                await TelnezoClientFactory.Client.Follow(UserCard.Model);

            if (followResponse.IsSuccess)
            {
                int likes = userCard.Likes;
                followResponse.Value.Likes = likes;
                UserCard = new UserCardViewModel(followResponse.Value);
                // Set explicitly after the UserCard setter has already copied the flag from the
                // response, so the page shows "followed" after success.
                IsFollowedByLoggedUser = true;
                await _mixService.SendEvent("Tapped Follow Button");
            }
            else
            {
                MessageBox.Show(AppResources.UnfollowErrorText);
            }
        }

        /// <summary>
        /// Mirror of FollowCommandExecute. It keeps the current Likes count in the same way and
        /// sets the followed flag to false on success.
        /// </summary>
        private async void UnFollowCommandExecute()
        {
            FollowResponse followResponse =
                await TelnezoClientFactory.Client.UnFollow(UserCard.Model);
            if (followResponse.IsSuccess)
            {
                int likes = userCard.Likes;
                followResponse.Value.Likes = likes;
                UserCard = new UserCardViewModel(followResponse.Value);
                IsFollowedByLoggedUser = false;
                await _mixService.SendEvent("Tapped Unfollow Button");
            }
            else
            {
                MessageBox.Show(AppResources.UnfollowErrorText);
            }
        }

        private void AddFriendCommandExecute()
        {
            navService.NavigateToAddFriendsPage();
        }

        private void SearchCommandExecute()
        {
            navService.NavigateToSearch();
        }

        private void CameraCommandExecute()
        {
            navService.NavigateToRecorder();
        }

        /// <summary>
        /// Appends the next followees page to the list already shown; it does nothing until a first
        /// page has left a cursor.
        /// </summary>
        private async void NextFolloweesCommandExecute()
        {
            if (nextFolloweesOperation == null) return;
            IsFolloweesLoading = true;
            var followeesResponse = await TelnezoClientFactory.Client.GetFollowees(nextFolloweesOperation);

            if (followeesResponse.IsSuccess)
            {
                foreach (User userCard in followeesResponse.Followees)
                {
                    followees.Add(new UserCardViewModel(userCard));
                }

                // For example, a page that returns 30 users and a Next cursor sets
                // HasNextFollowees true. A page without Next sets it false, and later taps return
                // at the null check.
                nextFolloweesOperation = followeesResponse.Next;
                HasNextFollowees = nextFolloweesOperation != null;
            }
            else
            {
                // A failed page stops further paging but keeps the users already in the list.
                nextFolloweesOperation = null;
                HasNextFollowees = false;
            }

            IsFolloweesLoading = false;
        }

        /// <summary>
        /// Same paging pattern as followees, appending to the followers list with the followers
        /// cursor.
        /// </summary>
        private async void NextFollowersCommandExecute()
        {
            if (nextFollowersOperation == null) return;
            IsFollowersLoading = true;
            var followersResponse = await TelnezoClientFactory.Client.GetFollowers(nextFollowersOperation);

            if (followersResponse.IsSuccess)
            {
                foreach (User userCard in followersResponse.Followers)
                {
                    followers.Add(new UserCardViewModel(userCard));
                }

                nextFollowersOperation = followersResponse.Next;
                HasNextFollowers = nextFollowersOperation != null;
            }
            else
            {
                nextFollowersOperation = null;
                HasNextFollowers = false;
            }

            IsFollowersLoading = false;
        }

        /// <summary>
        /// Movies pages are fetched through the generic GetNextPage call with the stored cursor,
        /// then appended as VideoInfoViewModel items.
        /// </summary>
        private async void NextMoviesCommandExecute()
        {
            if (nextMoviesOperation == null) return;
            IsMoviesLoading = true;
            MoviesResponse moviesResponse =
                await TelnezoClientFactory.Client.GetNextPage(nextMoviesOperation);

            if (moviesResponse.IsSuccess)
            {
                foreach (Cut moviesCut in moviesResponse.Cuts)
                {
                    movies.Add(new VideoInfoViewModel(navService, transientService, resourcesService, moviesCut,
                                                      _mixService));
                }

                nextMoviesOperation = moviesResponse.Next;
                HasNextMovies = nextMoviesOperation != null;
            }
            else
            {
                nextMoviesOperation = null;
                HasNextMovies = false;
            }

            IsMoviesLoading = false;
        }

        /// <summary>
        /// Likes paging also treats a null response as a failure, which ends paging.
        /// </summary>
        private async void NextLikesCommandExecute()
        {
            if (nextMyLikesOperation == null) return;

            IsMyLikesLoading = true;
            MoviesResponse moviesResponse =
                await TelnezoClientFactory.Client.GetMyLikes(nextMyLikesOperation);

            if (moviesResponse != null && moviesResponse.IsSuccess)
            {
                foreach (Cut cut in moviesResponse.Cuts)
                {
                    myLikes.Add(new VideoInfoViewModel(navService, transientService, resourcesService, cut,
                                                       _mixService));
                }

                nextMyLikesOperation = moviesResponse.Next;
                HasNextLikes = nextMyLikesOperation != null;
            }
            else
            {
                nextMyLikesOperation = null;
                HasNextLikes = false;
            }
            IsMyLikesLoading = false;
        }

        private void ActivityCommandExecute()
        {
            navService.NavigateToActivity();
        }

        private void SettingsDetailCommandExecute()
        {
            navService.NavigateToSettings();
        }

        /// <summary>
        /// Opens the full movies list, filtered by the Movie criteria and the shown user's id.
        /// </summary>
        private void MoreVideosExecute()
        {
            navService.NavigateToMoviesPage(MoviesCriteria.Movie, userCard.Id);
        }

        /// <summary>
        /// Opens the first movie in the loaded list; when the list is empty nothing happens.
        /// </summary>
        private void MovieDetailCommandExecute()
        {
            if (movies.Any())
            {
                navService.NavigateToMovieDetailPage(movies.First().MovieID);
            }
        }

        /// <summary>
        /// Awaits the four loads in sequence, so followers are not requested until the movies and
        /// likes loads finish. Each Get* returns at once when its list is already loaded or
        /// loading, so calling this again during a pass only starts the lists not yet covered.
        /// </summary>
        private async void UpdateSection()
        {
            await GetMovies();
            await GetMyLikes();
            await GetFollowers();
            await GetFollowees();
        }

        /// <summary>
        /// Loads the first 30 followers of the shown user into a cleared list and stores the cursor
        /// for NextFollowersCommand. Success marks the list loaded; failure leaves it unloaded and
        /// clears the cursor, so the next UpdateSection tries again.
        /// </summary>
        private async Task GetFollowers()
        {
            if (IsFollowersLoading || isFollowersLoaded) return;
            IsFollowersLoading = true;

            followers.Clear();

            var followersResponse = await TelnezoClientFactory.Client.GetFollowers(UserCard.Model, limit: 30);

            if (followersResponse.IsSuccess)
            {
                foreach (User userCard in followersResponse.Followers)
                {
                    UserCardViewModel card = new UserCardViewModel(userCard);
                    followers.Add(card);
                }

                nextFollowersOperation = followersResponse.Next;
                HasNextFollowers = nextFollowersOperation != null;

                isFollowersLoaded = true;
            }
            else
            {
                nextFollowersOperation = null;
                HasNextFollowers = false;
            }

            IsFollowersLoading = false;

            // Raised in addition to the collection's own notifications; the collection instance
            // itself never changes.
            RaisePropertyChanged("Followers");
        }

        /// <summary>
        /// Sends an analytics event tagged with the shown user's id. The send is not awaited, so
        /// the method returns before it completes; the same holds for the two methods below.
        /// </summary>
        public void GoToLikes()
        {
            var parameters = new Dictionary<string, object> { { "User Id", userCard.Id } };
            _mixService.SendEvent("Tapped Profile Likes Button", parameters);
        }

        public void GoToFollowers()
        {
            var parameters = new Dictionary<string, object> { { "User Id", userCard.Id } };
            _mixService.SendEvent("Tapped Profile Followers Button", parameters);
        }

        public void GoToFollowing()
        {
            var parameters = new Dictionary<string, object> { { "User Id", userCard.Id } };
            _mixService.SendEvent("Tapped Profile Following Button", parameters);
        }

        /// <summary>
        /// Same pattern as GetFollowers for the followees list, with the first 30 entries and the
        /// cursor kept for NextFolloweesCommand.
        /// </summary>
        private async Task GetFollowees()
        {
            if (IsFolloweesLoading || isFolloweesLoaded) return;
            IsFolloweesLoading = true;

            followees.Clear();

            var followeesResponse = await TelnezoClientFactory.Client.GetFollowees(UserCard.Model, limit: 30);

            if (followeesResponse.IsSuccess)
            {
                foreach (User userCard in followeesResponse.Followees)
                {
                    UserCardViewModel card = new UserCardViewModel(userCard);
                    followees.Add(card);
                }

                nextFolloweesOperation = followeesResponse.Next;
                HasNextFollowees = nextFolloweesOperation != null;
                isFolloweesLoaded = true;
            }
            else
            {
                nextFolloweesOperation = null;
                HasNextFollowees = false;
            }

            IsFolloweesLoading = false;

            RaisePropertyChanged("Followees");
        }

        /// <summary>
        /// Requests the Watch kind of movies starting at 0 with up to 36 items. A Next cursor in
        /// the response enables NextMoviesCommand.
        /// </summary>
        private async Task GetMovies()
        {
            if (IsMoviesLoading || isMoviesLoaded) return;
            IsMoviesLoading = true;

            movies.Clear();

            MoviesResponse moviesResponse =
                await TelnezoClientFactory.Client.GetMovies(UserCard.Model, MovieKind.Watch,
                                                            start: 0, limit: MOVIELIMIT);

            if (moviesResponse.IsSuccess)
            {
                foreach (Cut cut in moviesResponse.Cuts)
                {
                    movies.Add(new VideoInfoViewModel(navService, transientService, resourcesService, cut,
                                                      _mixService));
                }

                nextMoviesOperation = moviesResponse.Next;
                HasNextMovies = nextMoviesOperation != null;
                isMoviesLoaded = true;
            }
            else
            {
                nextMoviesOperation = null;
                HasNextMovies = false;
            }

            IsMoviesLoading = false;

            RaisePropertyChanged("Movies");
        }

        /// <summary>
        /// The guard reads the field directly, which holds the same value as IsMyLikesLoading. A
        /// null response is handled like a failure: the cursor is cleared and the list stays
        /// unloaded for a retry.
        /// </summary>
        private async Task GetMyLikes()
        {
            if (isMyLikesLoading || isMyLikesLoaded) return;
            IsMyLikesLoading = true;

            myLikes.Clear();
            MoviesResponse moviesResponse =
                await TelnezoClientFactory.Client.GetMyLikes(UserCard.Model, MOVIELIMIT);

            if (moviesResponse != null && moviesResponse.IsSuccess)
            {
                foreach (Cut cut in moviesResponse.Cuts)
                {
                    myLikes.Add(new VideoInfoViewModel(navService, transientService, resourcesService, cut,
                                                       _mixService));
                }

                nextMyLikesOperation = moviesResponse.Next;
                HasNextLikes = nextMyLikesOperation != null;
                isMyLikesLoaded = true;
            }
            else
            {
                nextMyLikesOperation = null;
                HasNextLikes = false;
            }
            IsMyLikesLoading = false;
        }
    }
}
