/*
 * Exposes one movie (an API Cut) to the UI as bindable properties and commands. The constructor
 * copies the cut's counts, names, date and location into notifying properties, builds the
 * commands, loads image URLs and prepares a VideoModel from the MP4 path. The commands do one of
 * three things: broadcast a visual state through the MvvmLight Messenger, navigate through the
 * navigation service, or call the shared TelnezoClientFactory.Client to change privacy or delete.
 * The Get* methods fetch comments, likers and related movies for this cut, and each returns a page
 * together with its next-page Operation. IsRealized controls whether the image URLs are held.
 */
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Api.Response;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common;
using Telnezo.Common.Controllers;
using Telnezo.Common.Converters;
using Telnezo.Common.Model;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ViewModels;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using System.Threading.Tasks;
using Telnezo.Services.MixPanel;
using System.Collections.Generic;
using Telnezo.Services.Location;

namespace Telnezo.ViewModels
{
    public class VideoInfoViewModel : VMBase
    {
        Telnezo.Common.ServicesDefinition.Navigation.INavigationService navService;
        Telnezo.Common.ServicesDefinition.Resources.IResourcesService resourceService;
        Telnezo.Common.ServicesDefinition.IsolatedStorage.ITransientStateService transientService;
        Telnezo.Services.MixPanel.IMixpanelService mixService;
        Telnezo.Services.Location.ILocationService locationService;

        /// <summary>
        /// Source record for the view model. Several getters (Privacy, Kind, NumRemixes, MovieID)
        /// read straight from it, so replacing it through Cut raises only "Cut", not those
        /// properties.
        /// </summary>
        private Telnezo.Api.Model.Cut cut;
        private string views;
        private string multipleDirectorsText;
        private string multipleDirectorsShortText;
        private string title;
        private bool isLikedByLoggedUser;
        private string thumbnailImage;
        private string smallThumbnailImage;
        private string uploaderImage;
        private string uploaderName;
        private string videoLocation;
        private string videoDate;
        private Int32 commentCount;
        private Int32 favoriteCount;
        private Int32 relatedCount;
        /// <summary>
        /// Built in the constructor. Its Path is set only when the cut has an Mp4 URL; otherwise
        /// Path keeps whatever VideoModel defaults to.
        /// </summary>
        private VideoModel videoModel;
        /// <summary>
        /// Stays null unless the cut's Location is a JObject. NearbyPageCommandExecute relies on
        /// that null to do nothing.
        /// </summary>
        private GeoCoordinate coordinates;

        private DelegateCommand movieDetailCommand;
        private DelegateCommand playMovieCommand;
        private DelegateCommand commentListCommand;
        private DelegateCommand likesListCommand;
        private DelegateCommand remixListCommand;
        private DelegateCommand deleteCommand;
        private DelegateCommand changePrivacyCommand;
        private DelegateCommand userProfileCommand;
        private DelegateCommand nearbyCommand;

        public ICommand CommentListCommand { get { return this.commentListCommand; } }

        public ICommand MovieDetailCommand { get { return this.movieDetailCommand; } }

        public ICommand LikesListCommand { get { return this.likesListCommand; } }

        public ICommand RemixListCommand { get { return this.remixListCommand; } }

        public ICommand UserProfileCommand { get { return this.userProfileCommand; } }

        public ICommand NearbyCommand { get { return this.nearbyCommand; } }

        public ICommand ChangePrivacyCommand { get { return this.changePrivacyCommand; } }

        public ICommand DeleteCommand { get { return this.deleteCommand; } }

        /// <summary>
        /// Realizing reloads the image URLs if they are missing. Un-realizing clears the thumbnail
        /// and uploader URLs so bound images drop them; SmallThumbnailImage is not cleared.
        /// </summary>
        public override bool IsRealized
        {
            get
            {
                return base.IsRealized;
            }
            set
            {
                base.IsRealized = value;

                if (value == true)
                {
                    // A thumbnail already present is kept. If the cut has no medium thumbnail,
                    // this stays null and every later realization calls LoadThumbnail again.
                    if (this.ThumbnailImage == null)
                    {
                        LoadThumbnail();
                    }
                }
                else
                {
                    this.ThumbnailImage = null;
                    this.UploaderImage = null;
                }
            }
        }

        public string Views
        {
            get { return views; }
            set
            {
                views = value;
                RaisePropertyChanged("Views");
            }
        }

        public string MultipleDirectorsText
        {
            get { return this.multipleDirectorsText; }
            set
            {
                this.multipleDirectorsText = value;
                RaisePropertyChanged("MultipleDirectorsText");
            }
        }

        public string MultipleDirectorsShortText
        {
            get { return this.multipleDirectorsShortText; }
            set
            {
                this.multipleDirectorsShortText = value;
                RaisePropertyChanged("MultipleDirectorsShortText");
            }
        }

        /// <summary>
        /// For non-original cuts this returns the value already reduced by one in the constructor.
        /// </summary>
        public int NumRemixes
        {
            get { return this.cut.NumRemixes; }
        }

        public bool IsLikedByLoggedUser
        {
            get { return this.isLikedByLoggedUser; }
            set
            {
                this.isLikedByLoggedUser = value;
                RaisePropertyChanged("IsLikedByLoggedUser");
            }
        }

        public VideoModel CurrentVideoModel
        {
            get
            {
                return this.videoModel;
            }
        }

        public PrivacyLevel Privacy
        {
            get { return this.cut.Privacy; }
        }

        public string ThumbnailImage
        {
            get { return this.thumbnailImage; }
            private set
            {
                this.thumbnailImage = value;
                RaisePropertyChanged("ThumbnailImage");
            }
        }

        public string SmallThumbnailImage
        {
            get { return this.smallThumbnailImage; }
            private set
            {
                this.smallThumbnailImage = value;
                RaisePropertyChanged("SmallThumbnailImage");
            }
        }

        public string UploaderImage
        {
            get { return this.uploaderImage; }
            set
            {
                this.uploaderImage = value;
                RaisePropertyChanged("UploaderImage");
            }
        }

        public string UploaderName
        {
            get { return this.uploaderName; }
            set
            {
                this.uploaderName = value;
                RaisePropertyChanged("UploaderName");
            }
        }

        public string VideoLocation
        {
            get { return this.videoLocation; }
            set
            {
                this.videoLocation = value;
                RaisePropertyChanged("VideoLocation");
            }
        }

        public string VideoDate
        {
            get { return this.videoDate; }
            set
            {
                this.videoDate = value;
                RaisePropertyChanged("VideoDate");
            }
        }

        public Int32 CommentCount
        {
            get { return this.commentCount; }
            set
            {
                this.commentCount = value;
                RaisePropertyChanged("CommentCount");
            }
        }

        public Int32 FavoriteCount
        {
            get { return this.favoriteCount; }
            set
            {
                this.favoriteCount = value;
                RaisePropertyChanged("FavoriteCount");
            }
        }

        public Int32 RelatedCount
        {
            get { return this.relatedCount; }
            set
            {
                this.relatedCount = value;
                RaisePropertyChanged("RelatedCount");
            }
        }

        public string MovieID
        {
            // Returns an empty string rather than throwing when no cut is set.
            get { return cut != null ? Cut.Id : String.Empty; }
        }

        public string Title
        {
            get { return this.title; }
        }

        public string DirectorID
        {
            get { return cut != null ? Cut.Director.Id : String.Empty; }
        }

        public bool IsOwnedByUser
        {
            // True when the current user's card id is among the cut's DirectorIds, so any
            // co-director counts as an owner.
            get { return Cut.DirectorIds.Contains(TelnezoClientFactory.CurrentUserCard.Id); }
        }

        public MovieKind Kind
        {
            get { return Cut.Kind; }
        }

        public GeoCoordinate Coordinates
        {
            get { return this.coordinates; }
            set
            {
                this.coordinates = value;
                RaisePropertyChanged("Coordinates");
            }
        }

        public ICommand PlayMovieCommand { get { return this.playMovieCommand; } }

        public VideoInfoViewModel(Telnezo.Common.ServicesDefinition.Navigation.INavigationService navService,
                                  Telnezo.Common.ServicesDefinition.IsolatedStorage.ITransientStateService transientService,
                                  Telnezo.Common.ServicesDefinition.Resources.IResourcesService resourceService,
                                  Telnezo.Api.Model.Cut cut, Telnezo.Services.MixPanel.IMixpanelService mixService)
        {
            // If either the cut or the navigation service is null, nothing is assigned. The
            // commands then stay null and every bound command property returns null.
            if (cut != null && navService != null)
            {
                this.cut = cut;
                this.title = "Placeholder for title";
                this.transientService = transientService;
                this.navService = navService;
                this.resourceService = resourceService;
                this.mixService = mixService;
                this.locationService = locationService;

                // InitializeData reads this.cut and this.resourceService, so both must be assigned
                // before this call.
                this.InitializeData();
                this.InitializeCommands();

                if (this.Kind != MovieKind.Original)
                {
                    // Reduces the remix count by one for non-original cuts without going below
                    // zero. For example, 3 becomes 2 and 0 stays 0. Original cuts keep the server
                    // value.
                    this.cut.NumRemixes = this.cut.NumRemixes > 0 ? this.cut.NumRemixes - 1 : 0;
                }

                // Runs in the constructor regardless of IsRealized, so image URLs are present from
                // the start.
                LoadThumbnail();

                videoModel = new VideoModel();

                if (cut.Media != null && cut.Media.Mp4 != null) {
                    videoModel.Path = cut.Media.Mp4;
                }
            }
        }

        public Telnezo.Api.Model.Cut Cut
        {
            get { return this.cut; }
            set
            {
                this.cut = value;
                RaisePropertyChanged("Cut");
            }
        }

        /// <summary>
        /// Each URL is set only when its source is non-blank. Existing values are never cleared
        /// here, so calling it again only adds or refreshes.
        /// </summary>
        public void LoadThumbnail()
        {
            if (cut.Media != null
                && cut.Media.Thumbnails != null
                && !String.IsNullOrWhiteSpace(cut.Media.Thumbnails.Medium))
            {
                this.ThumbnailImage = cut.Media.Thumbnails.Medium;
                // The small thumbnail is copied whenever the medium one qualifies, even if the
                // small one is null or blank.
                this.SmallThumbnailImage = cut.Media.Thumbnails.Small;
            }

            if (cut.Director != null
                && !String.IsNullOrWhiteSpace(cut.Director.AvatarUrl))
            {
                this.UploaderImage = cut.Director.AvatarUrl;
            }
        }

        /// <summary>
        /// Only broadcasts the CommentsPage visual state to Messenger subscribers. No navigation
        /// happens here.
        /// </summary>
        private void CommentListCommandExecute()
        {
            Messenger.Default.Send(MovieDetailVisualStates.CommentsPage);
        }

        private async void ChangePrivacyCommandExecute()
        {
            // Asks the server to flip the current privacy. The local cut is not changed until a
            // successful response arrives.
            var response = await TelnezoClientFactory.Client.ChangeMoviePrivacy(this.cut, this.GetOppositePrivacy(this.Privacy));

            if (response != null && response.IsSuccess)
            {
                // The server's returned cut replaces the local one, so Privacy reflects what the
                // server stored.
                this.Cut = response.Value;

                // Privacy reads from cut, and the Cut setter raises only "Cut", so the Privacy
                // binding needs this explicit notification.
                this.RaisePropertyChanged("Privacy");

                // Broadcasts the new privacy level to any Messenger subscriber registered for
                // PrivacyLevel.
                Messenger.Default.Send<PrivacyLevel>(this.Privacy);
            }
        }

        private PrivacyLevel GetOppositePrivacy(PrivacyLevel privacy)
        {
            // Private maps to Public. Every other level, Public included, maps to Private.
            return privacy == PrivacyLevel.Private ? PrivacyLevel.Public : PrivacyLevel.Private;
        }

        private void LikesListCommandExecuted()
        {
            Messenger.Default.Send(MovieDetailVisualStates.LikesPage);
        }

        private void RemixListCommandExecute()
        {
            Messenger.Default.Send(MovieDetailVisualStates.RelatedPage);
        }

        private void UserProfileCommandExecute()
        {
            // Does nothing when no cut or navigation service is set.
            if (this.cut != null && this.navService != null)
            {
                // Navigate to movie director and contributors
                if (this.cut.Contributors != null && this.cut.Contributors.Count > 1)
                {
                    // With more than one contributor, the list is stored in transient state under
                    // "contributorsKey" before navigating, so it is already saved when the
                    // navigation runs.
                    this.transientService.Save("contributorsKey", (IList<UserCard>)this.Cut.Contributors);
                    this.navService.NavigateToContributors();
                }
                else if (this.cut.Director != null)
                {
                    // With zero or one contributor, this goes straight to the director's profile.
                    // If there is no director either, nothing happens.
                    this.navService.NavigateToProfileSummary(this.cut.Director.Id);
                }
            }
        }

        private void NearbyPageCommandExecute()
        {
            // Coordinates exist only when InitializeData found a JObject location.
            if (this.coordinates != null)
            {
                navService.NavigateToNearby(this.coordinates.Latitude, this.coordinates.Longitude);
            }
        }

        /// <summary>
        /// On failure or a null response, this returns an empty list and a null next Operation.
        /// Callers can therefore iterate without a null check. The optional limit is passed through
        /// to the client.
        /// </summary>
        public async Task<Tuple<List<Comment>, Operation>> GetComments(int? limit = null)
        {
            var comments = new List<Comment>();
            Operation nextOperation = null;

            var response = await TelnezoClientFactory.Client.GetMovieCommentsAsync(this.cut, limit);
            if (response != null && response.IsSuccess)
            {
                // Copies the response's comments into a new list, so the caller does not share the
                // response's collection.
                comments = new List<Comment>(response.Comments);
                nextOperation = response.Next;
            }
            else if (response != null)
            {
                // Every failure reason, MovieNotFound included, falls through to the empty result.
                switch (response.Reason)
                {
                    case GetMovieCommentsStatusCodes.MovieNotFound:
                    default:
                        break;
                }
            }

            return new Tuple<List<Comment>, Operation>(comments, nextOperation);
        }

        public async Task<Tuple<IList<UserCard>, Operation>> GetLikers()
        {
            // Unlike the comment and related-movie methods, a failed or null response leaves the
            // likers list null. Callers must check Item1 before using it.
            List<UserCard> likers = null;
            Operation nextOperation = null;

            var response = await TelnezoClientFactory.Client.GetLikersAsync(this.cut);
            if (response != null)
            {
                if (response.IsSuccess)
                {
                    likers = new List<UserCard>(response.Likers);
                    nextOperation = response.Next;
                }
                else
                {
                    switch (response.Reason)
                    {
                        case MovieInfoStatusCodes.NoAccessToMovie: break;
                        default: break;
                    }
                }
            }

            // Item2 is non-null only after a successful response that includes a next page.
            return new Tuple<IList<UserCard>, Operation>(likers, nextOperation);
        }

        public async Task<Tuple<List<Cut>, Operation>> GetRelatedMovies(MovieKind kind, MovieScope scope)
        {
            var movies = new List<Cut>();
            Operation nextOperation = null;

            // Uses the shared client from TelnezoClientFactory, the same one the other API calls
            // in this view model use.
            var client = TelnezoClientFactory.Client;
            var response = await client.GetRelatedMovies(this.cut, kind, scope);

            if (response != null)
            {
                if (response.IsSuccess)
                {
                    // On success, Cuts is copied into a new list. On failure, the empty list
                    // created above is returned with a null next Operation.
                    movies = new List<Cut>(response.Cuts);
                    nextOperation = response.Next;
                }
                else
                {
                    switch (response.Reason)
                    {
                        case MoviesStatusCodes.NoAccessToMovie:
                        default:
                            break;
                    }
                }
            }

            return new Tuple<List<Cut>, Operation>(movies, nextOperation);
        }

        private void PlayMovieCommandExecute()
        {
            if (this.cut != null && this.navService != null)
            {
                // Analytics properties for the "Watched Movie" event: the MP4 URL and the movie
                // id.
                var parameters = new Dictionary<String, Object>()
                {
                    { "URL", this.cut.Media.Mp4 },
                    { "Movie Id", this.cut.Id}
                };
                // The event is sent before navigating, so it is recorded even if playback then
                // fails.
                mixService.SendEvent("Watched Movie", parameters);
                // A fresh VideoModel is built from the current cut's Mp4 instead of reusing
                // CurrentVideoModel.
                VideoModel model = new VideoModel { Path = this.cut.Media.Mp4 };
                this.navService.NavigateToVideoPlayer(model, false);
            }            
        }

        private void MovieDetailCommandExecute()
        {
            if (this.cut != null && this.navService != null)
            {
                this.navService.NavigateToMovieDetailPage(this.cut.Id);
            }
        }

        private async void DeleteCommandExecute()
        {
            // The dialog is shown with OK and Cancel buttons. Yes is also accepted as
            // confirmation.
            MessageBoxResult result = MessageBox.Show(AppResources.DeleteTextSingular, AppResources.DeleteTitle, MessageBoxButton.OKCancel);

            if ((result == MessageBoxResult.OK || result == MessageBoxResult.Yes) && this.cut != null)
            {
                // The delete response is awaited but not inspected.
                await TelnezoClientFactory.Client.DeleteMovieAsync(this.cut);

                // Marks the video data as dirty in transient state before navigating back. The
                // flag is written whatever the delete call returned.
                this.transientService.Save(AppResources.DirtyVideoKey, true);
                this.navService.NavigateBack();
            }
        }

        /// <summary>
        /// Contains no await, so it runs to completion synchronously inside the constructor before
        /// the commands are built.
        /// </summary>
        private async void InitializeData()
        {
            // Views is formatted through a localized resource string, with the raw view count as
            // its argument.
            this.Views = String.Format(AppResources.ViewsText, this.cut.Views.ToString());

            if (this.cut.Contributors != null && this.cut.Contributors.Count > 1)
            {
                // Counts contributors beyond the first. For example, 3 contributors give 2, which
                // produces the long resource text and "+2". With zero or one contributor, the long
                // text is empty and the short text is "+0".
                int extraMembers = this.cut.Contributors.Count - 1;
                this.MultipleDirectorsText = String.Format(AppResources.MultipleDirectorsText, extraMembers);
                this.MultipleDirectorsShortText = String.Format("+{0}", extraMembers);
            }
            else 
            {
                this.MultipleDirectorsText = String.Empty;
                this.MultipleDirectorsShortText = "+0";
            }

            // A missing director leaves UploaderName null rather than failing.
            this.UploaderName = this.cut.Director != null ? this.cut.Director.DisplayName : null;
            // The timestamp becomes relative text through the converter, using the resource
            // service for wording.
            this.VideoDate = DateTimeToRelativeTimeConverter.ConvertToRelativeTime(this.cut.Timestamp, this.resourceService);
            this.CommentCount = this.cut.CommentCount;
            // FavoriteCount is filled from the cut's Rating.
            this.FavoriteCount = this.cut.Rating;
            // RelatedCount is the number of contributors, or 0 when the list is null.
            this.RelatedCount = this.cut.Contributors != null ? this.cut.Contributors.Count : 0;
            
            // Update the icon based in the server response
            this.IsLikedByLoggedUser = this.cut.IsLikedByLoggedIsUser;

            // Location is read as a loosely typed JObject. Any other runtime type leaves
            // coordinates null.
            JObject location = cut.Location as JObject;
            if (location != null)
            {
                double latitude = location.Value<double>("lat");
                double longitude = location.Value<double>("lng");

                // This writes the field, not the Coordinates property, so no change notification
                // is raised. Because it runs during construction, bindings read the value when
                // they first attach.
                this.coordinates = new GeoCoordinate(latitude, longitude);
            }

            this.VideoLocation = this.cut.LocationName;
        }

        /// <summary>
        /// Every command is a DelegateCommand wrapping a parameterless handler. This runs after
        /// InitializeData, so the handlers can rely on the data fields already being set.
        /// </summary>
        private void InitializeCommands()
        {
            this.playMovieCommand = new DelegateCommand(this.PlayMovieCommandExecute);
            this.commentListCommand = new DelegateCommand(this.CommentListCommandExecute);
            this.likesListCommand = new DelegateCommand(this.LikesListCommandExecuted);
            this.remixListCommand = new DelegateCommand(this.RemixListCommandExecute);
            this.userProfileCommand = new DelegateCommand(this.UserProfileCommandExecute);
            this.movieDetailCommand = new DelegateCommand(this.MovieDetailCommandExecute);
            this.deleteCommand = new DelegateCommand(this.DeleteCommandExecute);
            this.changePrivacyCommand = new DelegateCommand(this.ChangePrivacyCommandExecute);
            this.nearbyCommand = new DelegateCommand(this.NearbyPageCommandExecute);
        }
    }
}
