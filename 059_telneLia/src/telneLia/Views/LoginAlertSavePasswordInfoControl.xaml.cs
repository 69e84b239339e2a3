/*
 * Shows a dismissable alert sized to the portrait host screen, and on dismiss tells each assigned
 * parent login control that the alert is done.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using lanmeVo.Services;
using lanmeVo.Services.Responses;
using telneLia.Resources;

namespace telneLia.Views
{
    public partial class LoginAlertSavePasswordInfoControl : UserControl
    {
        /// <summary>
        /// Each non-null parent gets savePasswordInfoAlertDone on dismiss, so both are called if
        /// both are set and none if neither is.
        /// </summary>
        public LoginNewUserControl ParentNewUserCntrl;
        public LoginEnterUserControl ParentEnterUserCntrl;

        public LoginAlertSavePasswordInfoControl()
        {
            InitializeComponent();

            this.LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
            this.LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;

            this.TopBarGrid.Width = Application.Current.Host.Content.ActualWidth;
        }

        private void DismissBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ParentNewUserCntrl != null)
            {
                ParentNewUserCntrl.savePasswordInfoAlertDone();
            }
            if (ParentEnterUserCntrl != null)
            {
                ParentEnterUserCntrl.savePasswordInfoAlertDone();
            }
        }
    }
}
