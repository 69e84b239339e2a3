/*
 * Lists the videos found in the device gallery and passes the one the user picks to the upload
 * flow. The constructor starts the gallery load, and each returned model is wrapped in an item
 * view model that decodes its own preview. Invoking the upload command sends the chosen item's
 * underlying model to the first upload step.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Telnezo.Api.Model;
using Telnezo.Api.v20.HttpService;
using Telnezo.Common.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Services.Gallery;
using Telnezo.Services.Videos;

namespace Telnezo.ViewModels
{
    public class CameraRollSelectionViewModel : VMBasePage
    {
        #region Private Members

        private IGalleryService galleryService;
        private INavigationService navService;
        private IVideosService videosService;
        private ITransientStateService transientService;

        private DelegateCommand<CameraRollItemViewModel> uploadVideoCommand;

        #endregion

        #region Public Commands

        public ICommand UploadVideoCommand { get { return uploadVideoCommand; } }        

        #endregion

        #region Observable Properties

        private ObservableCollection<CameraRollItemViewModel> videos;
        public ObservableCollection<CameraRollItemViewModel> Videos
        {
            get
            {
                return videos;
            }
            set
            {
                videos = value;
                // The notification matters because Videos is assigned after the awaited gallery
                // load, when the view may already be bound.
                RaisePropertyChanged("Videos");
            }
        }
        
        #endregion

        public CameraRollSelectionViewModel(IGalleryService galleryService,
                                            INavigationService navService,
                                            IVideosService videosService,
                                            ITransientStateService transientService)
        {
            //Set services
            this.galleryService = galleryService;
            this.navService = navService;
            this.videosService = videosService;
            this.transientService = transientService;

            //Bind commands
            uploadVideoCommand = new DelegateCommand<CameraRollItemViewModel>(UploadVideoCommandExecute);

            // The load is started but not awaited, so the constructor returns while Videos is
            // still null.
            InitializeData();
        }

        private async void UploadVideoCommandExecute(CameraRollItemViewModel selectedViewModel)
        {
            navService.NavigateToUploadVideoStep1Page(selectedViewModel.Model);
        }

        private async Task InitializeData()
        {
            var videos = await galleryService.GetVideosFromGallery();

            // A null result leaves Videos unset, so the list shows nothing.
            if (videos != null)
            {
                // The collection is assigned before it is filled, so bindings get one property
                // change and then one add notification per video.
                Videos = new ObservableCollection<CameraRollItemViewModel>();

                foreach (var video in videos)
                {
                    Videos.Add(new CameraRollItemViewModel(video));
                }
            }
        }
    }
}
