/*
 * Turns the phone's application idle detection off and back on, and records the chosen state in
 * the isolated storage settings under a resource-named key. The state is read from the application
 * service on every call, so each method acts only when the current mode differs from the one it
 * sets.
 */
using System;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.AppIdle;
using Telnezo.Resources;

namespace Telnezo.Services.ApplicationIdle
{
    public class AppIdleService : IAppIdleService
    {
        public bool IsApplicationIdleDeactivated
        {
            get
            {
                return PhoneApplicationService.Current.ApplicationIdleDetectionMode == IdleDetectionMode.Disabled;
            }
        }

        public void DeactivateApplicationIdleDetection()
        {            
            if (!IsApplicationIdleDeactivated)
            {
				IsolatedStorageSettings.ApplicationSettings[AppResources.Key_appidledetection] = true;
                PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        public void ActivateApplicationIdleDetection()
        {
            if (IsApplicationIdleDeactivated)
            {
                try
                {
					IsolatedStorageSettings.ApplicationSettings[AppResources.Key_appidledetection] = false;
                    // If this assignment throws InvalidOperationException, the exception is
                    // ignored and the stored flag is left as false.
                    PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Enabled;
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
