using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.SystemInteraction;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.ViewModels.UserControlsViewModels;
using Telnezo.Resources;
using Telnezo.Services.MixPanel;
using Telnezo.ViewModels.Base;

namespace Telnezo.ViewModels
{
    /// <summary>
    /// A movie's details page: the movie (by the MovieIDKey of the page's address), its comments, likers and related
    /// movies; the user comments, likes or unlikes it, remixes or shares it, or sees it on the nearby map.
    /// </summary>
    public class MovieDetailPageViewModel : VMBasePage
    {
        private readonly INavigationService navService;
        private readonly ITransientStateService transientService;
        private readonly IResourcesService resourcesService;
        private readonly ISystemInteractionService systemService;
        private readonly IMixpanelService mixService;
        private readonly IUIMessagesService messages;
        private VideoInfoViewModel videoInfo;
        private IList<UserCardViewModel> likers = new List<UserCardViewModel>();
        private ObservableCollection<CommentViewModel> comments = new ObservableCollection<CommentViewModel>();
        private ObservableCollection<VideoInfoViewModel> related = new ObservableCollection<VideoInfoViewModel>();
        private string message = string.Empty;

        public MovieDetailPageViewModel()
        {
            navService = VMLocator.Instance.Resolve<INavigationService>();
            transientService = VMLocator.Instance.Resolve<ITransientStateService>();
            resourcesService = VMLocator.Instance.Resolve<IResourcesService>();
            systemService = VMLocator.Instance.Resolve<ISystemInteractionService>();
            mixService = VMLocator.Instance.Resolve<IMixpanelService>();
            messages = VMLocator.Instance.Resolve<IUIMessagesService>();
            LikeMovieCommand = new DelegateCommand(async () => await Like(true));
            UnlikeMovieCommand = new DelegateCommand(async () => await Like(false));
            AddCommentCommand = new DelegateCommand(AddComment);
            AddRemixCommand = new DelegateCommand(() => navService.NavigateToRemixPage(VideoInfo.MovieID));
            ShareCommand = new DelegateCommand(() => systemService.ShareVideoUrl(VideoInfo.MovieID));
            NearbyCommand = new DelegateCommand(() => VideoInfo.NearbyCommand.Execute(null));
        }

        public ICommand LikeMovieCommand { get; private set; }
        public ICommand UnlikeMovieCommand { get; private set; }
        public ICommand AddCommentCommand { get; private set; }
        public ICommand AddRemixCommand { get; private set; }
        public ICommand ShareCommand { get; private set; }
        public ICommand NearbyCommand { get; private set; }

        public VideoInfoViewModel VideoInfo
        {
            get { return videoInfo; }
            private set
            {
                videoInfo = value;
                RaisePropertyChanged("VideoInfo");
                RaisePropertyChanged("UserCanRemix");
            }
        }

        public bool UserCanRemix
        {
            get { return videoInfo != null && videoInfo.Cut.Operations != null && videoInfo.Cut.Operations.ContainsKey("editData"); }
        }

        public IList<UserCardViewModel> Likers
        {
            get { return likers; }
            private set
            {
                likers = value ?? new List<UserCardViewModel>();
                RaisePropertyChanged("Likers");
            }
        }

        public ObservableCollection<CommentViewModel> Comments
        {
            get { return comments; }
        }

        public ObservableCollection<VideoInfoViewModel> Related
        {
            get { return related; }
        }

        /// <summary>The comment being written.</summary>
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            base.OnNavigatedTo(e, dictionary);
            string movieId;
            if (e.NavigationMode == NavigationMode.Back || !dictionary.TryGetValue(AppResources.MovieIDKey, out movieId))
            {
                return;
            }
            IsBusy = true;
            var response = await TelnezoClientFactory.Client.GetRandomClipAsync(movieId);
            if (response.IsSuccess && response.Value != null)
            {
                VideoInfo = new VideoInfoViewModel(navService, transientService, resourcesService, response.Value, mixService);
                await RefreshLists();
            }
            else
            {
                messages.ShowMessage(AppResources.ErrorMissingMovie, string.Empty);
            }
            IsBusy = false;
        }

        private async Task Refresh()
        {
            var movie = await TelnezoClientFactory.Client.GetRandomClipAsync(VideoInfo.MovieID);
            if (movie.IsSuccess && movie.Value != null)
            {
                VideoInfo.Cut = movie.Value;
            }
            await RefreshLists();
        }

        /// <summary>The movie's comments, likers and related movies, read again.</summary>
        private async Task RefreshLists()
        {
            comments.Clear();
            foreach (var comment in (await VideoInfo.GetComments()).Item1)
            {
                comments.Add(new CommentViewModel(comment, resourcesService, navService));
            }
            Likers = (await VideoInfo.GetLikers()).Item1.Select(u => new UserCardViewModel(u)).ToList();
            related.Clear();
            foreach (var cut in (await VideoInfo.GetRelatedMovies(MovieKind.REMIX, MovieScope.EVENT)).Item1)
            {
                related.Add(new VideoInfoViewModel(navService, transientService, resourcesService, cut, mixService));
            }
        }

        private async Task Like(bool like)
        {
            IsBusy = true;
            var client = TelnezoClientFactory.Client;
            var response = like ? await client.LikeMovieAsync(VideoInfo.Cut) : await client.UnlikeMovieAsync(VideoInfo.Cut);
            if (response != null && response.IsSuccess)
            {
                await Refresh();
            }
            else
            {
                messages.ShowMessage(AppResources.UnknownServerError, string.Empty);
            }
            IsBusy = false;
        }

        private async void AddComment()
        {
            if (string.IsNullOrWhiteSpace(Message))
            {
                messages.ShowMessage(AppResources.AddCommentEmptyMessage, string.Empty);
                return;
            }
            IsBusy = true;
            var response = await TelnezoClientFactory.Client.AddComment(VideoInfo.Cut, Message);
            if (response.IsSuccess)
            {
                Message = string.Empty;
                await Refresh();
            }
            else
            {
                messages.ShowMessage(AppResources.UnknownServerError, string.Empty);
            }
            IsBusy = false;
        }
    }
}
