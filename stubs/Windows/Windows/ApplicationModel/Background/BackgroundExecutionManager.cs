// Stand-in for the phone's Windows.ApplicationModel.Background.BackgroundExecutionManager (Windows Runtime): the app is allowed to run background tasks.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.ApplicationModel.Background
{
    public static class BackgroundExecutionManager
    {
        public static IAsyncOperation<BackgroundAccessStatus> RequestAccessAsync()
        {
            return Task.FromResult(BackgroundAccessStatus.AllowedMayUseActiveRealTimeConnectivity).AsAsyncOperation();
        }
    }
}
