/*
 * Asks a yes or no question and passes the answer to whichever parent login control was assigned,
 * sizing itself from the host screen for the orientation given at construction and on later
 * orientation events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using lanmeVo.Services;
using lanmeVo.Services.Responses;
using telneLia.Resources;

namespace telneLia.Views
{
    public partial class LoginAlertSavePasswordControl : UserControl
    {
        /// <summary>
        /// Either or both parents may be set by the caller; each button notifies every non-null
        /// parent, and with neither set a tap does nothing.
        /// </summary>
        public LoginNewUserControl ParentNewUserCntrl;
        public LoginEnterUserControl ParentEnterUserCntrl;

        public LoginAlertSavePasswordControl(PageOrientation orientation)
        {
            InitializeComponent();

            CheckOrientation(orientation);

            // The text area's height is fixed once from the portrait host height minus the tray,
            // the header bar and 100 more units, and orientation events leave it unchanged.
            this.alertTxtBlk.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight - App.headerBarHeight - 100;
        }

        private void CheckOrientation(PageOrientation orientation)
        {
            if (orientation == PageOrientation.LandscapeLeft || orientation == PageOrientation.LandscapeRight)
            {
                // Landscape swaps host width and height; a 480 by 800 host gives 728 wide by 480
                // high.
                this.LayoutRoot.Width = Application.Current.Host.Content.ActualHeight - 72;
                this.LayoutRoot.Height = Application.Current.Host.Content.ActualWidth;
            }
            else
            {
                this.LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
                this.LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;
            }
        }

        public void LoginAlertSavePasswordControl_OrientationChanged(object sender, EventArgs e)
        {
            PageOrientation orientation = ((OrientationChangedEventArgs)e).Orientation;

            CheckOrientation(orientation);
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ParentNewUserCntrl != null)
            {
                ParentNewUserCntrl.savePasswordAlertResponse(true);
            }
            if (ParentEnterUserCntrl != null)
            {
                ParentEnterUserCntrl.savePasswordAlertResponse(true);
            }
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ParentNewUserCntrl != null)
            {
                ParentNewUserCntrl.savePasswordAlertResponse(false);
            }
            if (ParentEnterUserCntrl != null)
            {
                ParentEnterUserCntrl.savePasswordAlertResponse(false);
            }
        }
    }
}
