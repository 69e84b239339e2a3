using System;
using GalaSoft.MvvmLight;
using Telnezo.Common.ServicesDefinition.DeviceNetwork;
using Telnezo.Common.ServicesDefinition.Dispatcher;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.UIMessages;

namespace Telnezo.Common.ViewModels.Base
{
    /// <summary>
    /// The base of the app's view models: change notification (MVVM Light's ViewModelBase) and the busy flag that the
    /// pages show as progress.
    /// </summary>
    public abstract class VMBase : ViewModelBase
    {
        private bool isBusy;

        public virtual bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>Whether the view model's item is realized (shown) in its list.</summary>
        public virtual bool IsRealized { get; set; }

        /// <summary>
        /// Whether the network is there. Without it the progress (IsBusy) is ended when asked, and the user is sent to
        /// the no-connection page (forceNavigation) or told (showMessage).
        /// </summary>
        protected bool CheckConnection(bool progressBar = false, bool forceNavigation = false, bool showMessage = true)
        {
            if (VMBaseLocator.Instance.Resolve<IDeviceNetworkService>().IsNetworkAvailable())
            {
                return true;
            }
            if (progressBar)
            {
                IsBusy = false;
            }
            if (forceNavigation)
            {
                VMBaseLocator.Instance.Resolve<INavigationService>().NavigateToNoConnection();
            }
            else if (showMessage)
            {
                VMBaseLocator.Instance.Resolve<IUIMessagesService>().ShowMessage("Connection error", string.Empty);
            }
            return false;
        }

        /// <summary>Runs the action on the UI thread.</summary>
        protected void InvokeUI(Action action)
        {
            VMBaseLocator.Instance.Resolve<IDispatcherService>().InvokeUI(action);
        }
    }
}
