using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Product_Support_Tool.Resources;
using Microsoft.Phone;
using System.Threading;
using System.IO.IsolatedStorage;
namespace Product_Support_Tool
{
    public partial class ResetWait : PhoneApplicationPage
    {
        public ResetWait()
        {
            InitializeComponent();

            // Debug Log
            ServiceSettings.strDebugMsg = "[ServiceTools]: [ResetWait] Initialization.";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);  
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            FreezeDeviceFunc();
        }
        private void FreezeDeviceFunc()
        {
            // Debug Log
            ServiceSettings.strDebugMsg = "[ServiceTools]: [ResetWait] FreezeDeviceFunc().";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 

            bool freezeDevice = true;
            System.Threading.SpinWait spinWait = new System.Threading.SpinWait();
            while (freezeDevice)  
            {                
                spinWait.SpinOnce();
            }
        }
    }
}
