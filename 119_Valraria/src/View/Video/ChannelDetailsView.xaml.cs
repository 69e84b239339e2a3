/*
 * Shows one channel's details and lets the user pin the channel to Start. A new navigation whose
 * URI begins with /Channel takes the last path segment as the channel id, loads the channel from
 * the channels service on the dispatcher, stores its name and id in the channel view model and
 * broadcasts a ChannelSelectedArgs message. While the page is loaded, a subscription follows the
 * view model's ChannelID and enables the pin button only while that channel's tile is not visible;
 * unloading disposes it. A context menu removes a video through the view model's
 * RemoveVideoFromChannel command.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using ApplicationFramework.Extensions;
using Cimbalino.Phone.Toolkit.Services;
using Client.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using Valraria.Model.DataContracts.Channel;
using Valraria.Resources.Localization;
using Valraria.ViewModel;

namespace Valraria.View.Video
{
    public partial class ChannelDetailsView
    {
        /// <summary>
        /// Set when the page loads and cleared when it unloads; null while the page is unloaded.
        /// </summary>
        private volatile IDisposable _tileSubscription;
        private ApplicationBarIconButton _pinToStart;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("velnenex.Usage", "NV0012:DoNotUseServiceLocatorCurrent", Justification = "No IoC available in this legacy code.")]
        private velneNex.Umbrella.Utilities.Tiles.ITileService TileService
        {
            get
            {
                return ServiceLocator.Current.GetInstance<velneNex.Umbrella.Utilities.Tiles.ITileService>();
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("velnenex.Usage", "NV0012:DoNotUseServiceLocatorCurrent", Justification = "No IoC available in this legacy code.")]
        private System.Reactive.Concurrency.IScheduler DispatcherScheduler
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ISchedulers>().Dispatcher;
            }
        }

        public ChannelDetailsView()
        {
			InitializeComponent();

			BuildApplicationBar();
            Loaded += (snd, evt) => InitSubscriptions();
            Unloaded += (snd, evt) => StopSubscriptions();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Legacy code")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Legacy code")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("velnenex.Usage", "NV0012:DoNotUseServiceLocatorCurrent", Justification = "Legacy code")]
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            base.OnNavigatedTo(e);

            if (e.NavigationMode == NavigationMode.New)
            {
                var uri = e.Uri.ToString();
                var q = uri.ParseQueryString(); //Limits the usage of this method here.
                if (uri.StartsWith("/Channel", StringComparison.OrdinalIgnoreCase))
                {
                    // The id is the text after the last slash, so "/Channel/abc" gives "abc".
                    var channelId = uri.Split('/').Last();
                    var locator = ServiceLocator.Current;
                    locator.GetInstance<Valraria.Client.Contracts.IChannelsService>().Get(channelId)
                        .ObserveOn(locator.GetInstance<ISchedulers>().Dispatcher)
                        .Subscribe(channel =>
                        {
                            Valraria.ViewModel.ViewModelLocator.ChannelStatic.ChannelTitle = channel.Name;
                            // This is the property that InitSubscriptions watches to decide
                            // whether the pin button is enabled.
                            Valraria.ViewModel.ViewModelLocator.ChannelStatic.ChannelID = channelId;
                            Messenger.Default.Send(new ChannelSelectedArgs(InfraStructure.Utilities.ViewHandler.Views.ChannelDetailsView, channelId, channel.Name));
                        }, ex => this.Log().Error(ex));
                }

            }
        }

        private void BuildApplicationBar()
        {
            ApplicationBar = new ApplicationBar
            {
                IsMenuEnabled = false,
                IsVisible = true,
                Mode = ApplicationBarMode.Default,
                BackgroundColor = new Color { A = 255, R = 23, G = 35, B = 34 },
                ForegroundColor = new Color { A = 254, R = 255, G = 255, B = 254 }
            };

            // Disabled until the tile subscription reports that the channel's tile is not visible.
            _pinToStart = new ApplicationBarIconButton(new Uri("/Resources/Images/appbar.pin.png", UriKind.Relative)) { Text = AppResources.APPBAR_PIN_TO_START_STRING, IsEnabled = false };
            ApplicationBar.Buttons.Add(_pinToStart);
            _pinToStart.Click += PinToStart_Click;
        }

        private void InitSubscriptions()
        {
            // StartWith emits one value on subscribe, so an id set before the page loaded is
            // checked at once. Where drops emissions while the id is empty, and each remaining one
            // is mapped to the tile's visibility stream on the dispatcher. DistinctUntilChanged
            // passes only changes, and the button is enabled only while the tile is not visible,
            // so a channel whose tile is already visible cannot be pinned again.
            _tileSubscription = ViewModelLocator.ChannelStatic.ObserveProperty("ChannelID")
                .StartWith(() => "", Schedulers.Default)
                .Where(_ => !string.IsNullOrEmpty(ViewModelLocator.ChannelStatic.ChannelID))
                .SelectMany(_ => TileService.ObserveTileVisibility("Channel", ViewModelLocator.ChannelStatic.ChannelID).ObserveOn(DispatcherScheduler))
                .DistinctUntilChanged()
                .Subscribe(visible =>
                {
                    _pinToStart.IsEnabled = !visible;
                }, ex => this.Log().Error("TileService.ObserveTileVisibility", ex));
        }

        private void StopSubscriptions()
        {
            if (_tileSubscription != null)
            {
                _tileSubscription.Dispose();
                _tileSubscription = null;
            }
        }

        #region Remove video handling

        private void removeClicked(object sender, RoutedEventArgs e)
        {
            // Get the selected ListBoxItem
            ListBoxItem item = (ListBoxItem)AllVideosChannelLB.ItemContainerGenerator.ContainerFromItem(((MenuItem)sender).DataContext);
            // If no container is found for the menu's item, no video is removed.
            if (item == null)
            {
                return;
            }

            removeVideo(item);
        }

        private void removeVideo(ListBoxItem item)
        {
            // The list item's DataContext must be a ChannelVideoItem, or the cast throws.
            ViewModelLocator.ChannelStatic.RemoveVideoFromChannel.Execute((ChannelVideoItem)item.DataContext);
        }
        #endregion

        [System.Diagnostics.CodeAnalysis.SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Fire and forget from legacy code.")]
        private void PinToStart_Click(object sender, EventArgs e)
        {
            // Pins using the id currently held in the view model; success needs no handling here,
            // while a failure is logged and reported to the user.
            var id = ViewModelLocator.ChannelStatic.ChannelID;

            // Observing on the dispatcher makes the error MessageBox appear on the UI thread.
            TileService.PinTile("Channel", id)
               .ObserveOn(ViewModelLocator.ChannelStatic.Services().Schedulers.Dispatcher)//Observe on Dispatcher Scheduler
               .Subscribe(_ =>
               {
               },
               ex =>
               {
                   this.Log().Error(ex);
                   MessageBox.Show("Unable to pin tile.");
               });
        }
    }
}
