/*
 * Shows a one-time warning when the device is roaming. CheckRoaming shows it at once if roaming is
 * already on; otherwise it waits for the network service's RoamingStarted event. The event handler
 * unsubscribes before showing, and Terminate removes a pending subscription. A flag shared on the
 * application model stops the dialog from appearing more than once, and it is not shown while the
 * app setting is offline.
 */
using System;
using System.Windows;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Services.Interfaces;

namespace Drive.Presenters
{
    public class RoamingCheckPresenter
    {
        private readonly INetworkInfoService networkInfo;

        private IDialogPage parentPage;

        /// <summary>
        /// With no page given, the dialog host is looked up from the root frame only when the
        /// dialog is about to be shown.
        /// </summary>
        public RoamingCheckPresenter() : this(null)
        {
        }

        public RoamingCheckPresenter(IDialogPage page)
        {
            networkInfo = ApplicationContext.Services.NetworkInfo;

            parentPage = page;
        }

        public void CheckRoaming()
        {
            if (networkInfo.IsRoaming())
            {
                ShowRoamingDialog();
            }
            else
            {
                networkInfo.RoamingStarted += OnRoamingStarted;
            }
        }

        public void Terminate()
        {
            networkInfo.RoamingStarted -= OnRoamingStarted;
        }

        private void OnRoamingStarted(object sender, EventArgs e)
        {
            // Unsubscribing first means a later RoamingStarted event will not call this handler
            // again.
            networkInfo.RoamingStarted -= OnRoamingStarted;

            ShowRoamingDialog();
        }

        private void ShowRoamingDialog()
        {
            // The flag lives on the shared ApplicationModel, so once any instance has shown the
            // warning, every other one skips it.
            if (ApplicationModel.Instance.RoamingDialogShown || !ApplicationContext.Services.AppSettings.Online)
            {
                return;
            }
            var dialog = new Dialog
                             {
                                 FirstButtonText = StringResources.wp7_drive_ok_btn,
                                 Message = StringResources.wp7_drive_roaming_dlg
                             };

            // Set before showing, so the flag is also true when the MessageBox fallback is used.
            ApplicationModel.Instance.RoamingDialogShown = true;

            if (null == parentPage)
            {
                var rootFrame = Application.Current.RootVisual as Microsoft.Phone.Controls.PhoneApplicationFrame;
                // The found page is stored in parentPage and reused by later calls on this
                // instance.
                parentPage = rootFrame != null ? rootFrame.Content as IDialogPage : null;
            }

            if (null != parentPage)
            {
                dialog.Show(parentPage);
            }
            else
            {
                // Used when neither the given page nor the frame's current content is an
                // IDialogPage.
                MessageBox.Show(StringResources.wp7_drive_roaming_dlg, string.Empty, MessageBoxButton.OK);
            }
        }
    }
}
