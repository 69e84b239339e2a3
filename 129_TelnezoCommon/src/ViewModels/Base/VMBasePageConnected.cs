/*
 * Page viewmodel base that checks the network each time the page is navigated to. Without a
 * connection, it shows a message and navigates back.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Ioc;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.Constants;
using Telnezo.Common.ServicesDefinition.DeviceNetwork;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.Model.EventArgs;

namespace Telnezo.Common.ViewModels.Base
{
    public class VMBasePageConnected : VMBasePage
    {
        private INavigationService navService;
        private IDeviceNetworkService networkService;
        private IUIMessagesService msgService;


        /// <summary>
        /// All three services are used in OnNavigatedTo, so a null service fails there rather than
        /// here.
        /// </summary>
        public VMBasePageConnected(INavigationService navService, IUIMessagesService msgService, IDeviceNetworkService networkService)
            : base()
        {
            this.msgService = msgService;
            this.navService = navService;
            this.networkService = networkService;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // Base hooks run first, even when the page then leaves for lack of network.
            base.OnNavigatedTo(e, dictionary);

            // Check for network availability
            if (!networkService.IsNetworkAvailable())
            {
                // Connectivity problem, return back
                msgService.ShowMessage("Connection error", "", false);
                navService.NavigateBack();
            }
        }
    }
}
