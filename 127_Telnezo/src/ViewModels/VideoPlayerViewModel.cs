/*
 * Backs a video player page: on navigation it rebuilds the video to play from transient state and
 * exposes its path, name and location for binding. Setting Video copies those three values from
 * it, or clears them on null, which happens when the page is left. Playback state is saved to and
 * loaded from transient storage under its own key, and loading removes the entry, so each saved
 * state is returned at most once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.PlayerFramework;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.Model;
using Telnezo.Common.Model.Models;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.Videos;

namespace Telnezo.ViewModels
{
    /// <summary>
    /// Plain holder for a playback position and a paused flag.
    /// </summary>
    public class VideoStateStoreClass
    {
        public TimeSpan Position { get; set; }
        public bool IsPaused { get; set; }
        public VideoStateStoreClass()
        {
        }
    }

    public class VideoPlayerViewModel : VMBasePage
    {
        #region Fields
        INavigationService navService;
        ITransientStateService transientStateService;
        IVideosService videosService;

        VideoViewModel video;
        string videoPath;
        string videoName;
        string videoLocation;

        public string VideoPath
        {
            get { return videoPath; }
            private set
            { 
                videoPath = value;
                RaisePropertyChanged("VideoPath");
            }
        }

        /// <summary>
        /// Setting a video refreshes the three derived properties so bindings to them stay in step
        /// with it. The path comes from the underlying model, while name and location come from the
        /// view model.
        /// </summary>
        public VideoViewModel Video
        {

            get { return video; }
            set
            {
                video = value;
                
                if (video != null)
                {
                    VideoPath = video.Model.Path;
                    VideoName = video.Name;
                    VideoLocation = video.Location;
                }
                else
                {
                    VideoPath = null;
                    VideoName = null;
                    VideoLocation = null;
                }

                RaisePropertyChanged("Video");
            }
        }

        public string VideoName
        {
            get { return videoName; }
            private set
            { 
                videoName = value;
                RaisePropertyChanged("VideoName");
            }
        }

        public string VideoLocation 
        {
            get { return videoLocation; }
            set
            {
                videoLocation = value;
                RaisePropertyChanged("VideoLocation");
            }
        }

        #endregion

        #region Constructors
        public VideoPlayerViewModel(ITransientStateService transientStateService, INavigationService navService, IVideosService videosService) 
        {
            this.transientStateService = transientStateService;
            this.videosService = videosService;
            this.navService = navService;
        }

        #endregion

        
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {

            // Defaults to true, so a missing key takes the local path.
            bool fromLocal = true;
            if (dictionary.ContainsKey(AppResources.FromLocalKey))
            {
                // TryParse writes false when parsing fails, so a present but unreadable value such
                // as "yes" switches to the non-local path; only an absent key keeps true.
                Boolean.TryParse(dictionary[AppResources.FromLocalKey], out fromLocal);
            }

            // With no stored video Video is left as it is, which is null after a previous
            // OnNavigatedFrom.
            if (transientStateService.ContainsKey(AppResources.VideoPlayerTransientVideoPathKey))
            {
                VideoModel videoModel = transientStateService.Load<VideoModel>(AppResources.VideoPlayerTransientVideoPathKey);

                if (fromLocal)
                {
                    // Local videos are built by the videos service; other videos are wrapped
                    // directly from the stored model.
                    this.Video = await videosService.CreateVideoAsync(videoModel);
                }
                else
                {
                    this.Video = new VideoViewModel(videoModel);
                }
            }

            // Because the method is async void, its caller resumes at the first await, and this
            // base call runs only after Video has been set.
            base.OnNavigatedTo(e, dictionary);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Clearing Video on leave also clears path, name and location through its setter.
            this.Video = null;
        }

        /// <summary>
        /// Overwrites any earlier state under the same key; with no transient service nothing is
        /// saved.
        /// </summary>
        public void SaveVideoState(MediaState mediaState)
        {
            if (transientStateService != null)
                transientStateService.Save<MediaState>(AppResources.TransientVideoStateKey, mediaState);
        }

        /// <summary>
        /// Returns null when there is no service or nothing is stored. The entry is removed after
        /// reading, so a second call returns null until SaveVideoState stores a state again.
        /// </summary>
        public MediaState LoadVideoState()
        {
            MediaState mediaState = null;
            if (transientStateService != null && transientStateService.ContainsKey(AppResources.TransientVideoStateKey))
            {
                mediaState = transientStateService.Load<MediaState>(AppResources.TransientVideoStateKey);

                transientStateService.Remove(AppResources.TransientVideoStateKey);
            }
            return mediaState;
        }
    }
}
