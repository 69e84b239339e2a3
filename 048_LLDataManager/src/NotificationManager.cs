/*
 * Shows in-app toast notifications and routes taps on them back to the application. Each toast
 * method queues its work onto the UI dispatcher, where it builds a ToastHandler, wires the shared
 * ToastTapped and ToastCompleted handlers and shows it. Location toasts carry the asset id in Tag.
 * Taps on location success or failure toasts are passed, again through the dispatcher, to whatever
 * toastNavigationDelegate holds when the tap is handled.
 */
using System;
using System.Linq;
using Windows.Networking.PushNotifications;
using Coding4Fun.Toolkit.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using CyvoTro;
using DALVERO;
using WP7Notifications;

namespace LLDataManager
{
    public sealed class NotificationManager
    {
        private static volatile NotificationManager instance;
        private static object syncRoot = new object();

        private NotificationManager() { }

        /// <summary>
        /// Lazily creates the shared instance on first access, under syncRoot.
        /// </summary>
        public static NotificationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        instance = new NotificationManager();
                    }
                }

                return instance;
            }

        }

        /// <summary>
        /// toastType is stored on the handler so that ToastTapped can later switch on it.
        /// </summary>
        public ToastHandler ToastWithImageAdText(String imgSrc, String msg, Constants.TWP8ToastType toastType)
        {
            ToastHandler toastHandler = null;
            // BeginInvoke only queues the lambda, so the handler is created on the UI thread after
            // this call returns; toastHandler is assigned inside that queued work, not before the
            // return below.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                toastHandler = new ToastHandler();
                toastHandler.toastType = toastType;
                toastHandler.toastTapDelegate += ToastTapped;
                toastHandler.toastCompleteDelegate += ToastCompleted;
                toastHandler.ToastWithImageAdText(imgSrc, msg);
                toastHandler.ShowToast();
            });
            return toastHandler;
        }

        /// <summary>
        /// Displays the success notification for the given assetId
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        public ToastHandler SuccessToastNotificationForId(long assetId)
        {
            ToastHandler toastHandler = null;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // The asset is looked up when the queued work runs, so the name reflects
                // AssetsManager's state at that moment rather than at the call.
                TAsset asset = AssetsManager.Instance.GetAssetById(assetId);
                String msg = asset.name + " was located. Tap to View";
                toastHandler = new ToastHandler();
                // The asset id goes in Tag so that the navigation delegate, which receives this
                // handler as sender, can tell which asset the toast is about.
                toastHandler.Tag = assetId;
                toastHandler.toastType = Constants.TWP8ToastType.LocationSuccess;
                toastHandler.toastTapDelegate += ToastTapped;
                toastHandler.toastCompleteDelegate += ToastCompleted;
                toastHandler.ToastWithImageAdText("../../Assets/ApplicationIcon.png", msg);
                toastHandler.ShowToast();
            });
            return toastHandler;
        }
        
        /// <summary>
        /// Displays the failure notification for the given assetId
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        public ToastHandler FailureToastNotificationForId(long assetId)
        {
            ToastHandler toastHandler = null;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                TAsset asset = AssetsManager.Instance.GetAssetById(assetId);
                // Same flow as the success toast, but typed LocationFailure, which ToastTapped
                // also forwards.
                String msg = "Couldn't locate " + asset.name + "'s phone. Tap to try again.";
                toastHandler = new ToastHandler();
                toastHandler.toastType = Constants.TWP8ToastType.LocationFailure;
                toastHandler.Tag = assetId;
                toastHandler.toastTapDelegate += ToastTapped;
                toastHandler.toastCompleteDelegate += ToastCompleted;
                toastHandler.ToastWithImageAdText("../../Assets/ApplicationIcon.png", msg);
                toastHandler.ShowToast();
            });
            return toastHandler;
        }     

        private void ToastCompleted(object sender, Constants.TWP8ToastType toastType) { 
            //Do nothing
        }

        /// <summary>
        /// Set by the application to handle navigation; it receives the tapped ToastHandler and its
        /// toast type.
        /// </summary>
        public ToastNavigationDelegate toastNavigationDelegate;

        /// <summary>
        /// Callback fired when the user taps the ToastHandler (regadless of the toastType)
        /// </summary>
        /// <param name="sender">ToastHandler object that the user tapped</param>
        /// <param name="toastType">ToatsHandler.type of the sender</param>
        private void ToastTapped(object sender, Constants.TWP8ToastType toastType)
        {
            //Tap from local notifications. We switch on the type of local notification...
            switch (toastType)
            {
                case Constants.TWP8ToastType.LocationSuccess:
                case Constants.TWP8ToastType.LocationFailure:
                    // The delegate field is read when the action runs, not when it is built, so a
                    // delegate set or cleared in between takes effect.
                    Action executeNav = new Action(() => {
                        if (toastNavigationDelegate != null)
                        {
                            toastNavigationDelegate(sender, toastType);
                        }
                    });
                    Deployment.Current.Dispatcher.BeginInvoke(executeNav);
                    break;
                // Taps on NavigateToLocateFriends toasts, and on any other type, are ignored here.
                case Constants.TWP8ToastType.NavigateToLocateFriends:
                    break;
                default:
                    break;
            }
        }

        
       
    }
}
