/*
 * Sends one update request through the shared ServiceSettings instance as soon as the page is
 * built. The constructor makes sure ServiceSettings.imd exists, logs, and then calls
 * FreezeDeviceFunc. That method sends a Struct_SERVICE_ITEM_UPDATE whose only set field is
 * dwGroupID, holding FUNC_SPC_FAILED. It then logs whether the reported result equals RESULT_OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using Microsoft.Phone.Scheduler;

namespace Product_Support_Tool
{
    public partial class SPCFailure : PhoneApplicationPage
    {
        public SPCFailure()
        {
            InitializeComponent();

            if (ServiceSettings.imd == null)
                ServiceSettings.imd = new ServiceSettings();

            ServiceSettings.strDebugMsg = "[ServiceTools]: [SPCFailure] Initialization.";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

            // Runs from the constructor, so the request is sent each time a new SPCFailure page is
            // created, before it is shown.
            FreezeDeviceFunc();
        }

        private void FreezeDeviceFunc()
        {
            ServiceSettings.strDebugMsg = "[ServiceTools]: [SPCFailure] FreezeDeviceFunc().";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            try
            {
                // Filled through the ref parameter with the status SetItemDetail gets back from
                // Cellcore.
                uint result = 0;
                // A default struct leaves the page and item IDs at 0 and strItemVal null; only
                // dwGroupID is set below.
                ServiceSettings.Struct_SERVICE_ITEM_UPDATE groupItemU = new ServiceSettings.Struct_SERVICE_ITEM_UPDATE();
                groupItemU.dwGroupID = ServiceSettings.FUNC_SPC_FAILED; //as the flag to RIL, Set function.
                ServiceSettings.imd.SetItemDetail(ref groupItemU, ref result);

                if (result != ServiceSettings.RESULT_OK)
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][SPCFailure] Set RIL Command(FUNC_SPC_FAILED) Function Failed.";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                }
                else
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [SPCFailure] Set RIL Command(FUNC_SPC_FAILED) Function Success.";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                }
            }
            catch (Exception exp)
            {
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][SPCFailure] FreezeDeviceFunc() Exception: " + exp.ToString();
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            }
        }
    }
}
