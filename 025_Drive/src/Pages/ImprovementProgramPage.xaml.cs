/*
 * Code-behind for a page with a more-info link and an analytics on/off switch. Its two events
 * forward subscriptions straight to the underlying controls, so handlers get the control, not the
 * page, as sender. AnalyticsEnabled keeps the switch's checked state and its On/Off caption
 * together. ShowGoOnlineDialog passes the action to a shared dialog helper, with this page as the
 * owner.
 */
using System;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Drive.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Drive.Pages.Interfaces;

namespace Drive.Pages {
    public partial class ImprovementProgramPage : ApplicationPage, IImprovementProgramPage {
        #region Properties
        public event EventHandler<GestureEventArgs> MoreInfoLinkTap {
            add { MoreInfoLink.Tap += value; }
            remove { MoreInfoLink.Tap -= value; }
        }

        public event EventHandler<RoutedEventArgs> AnalyticsToggleSwitchClick {
            add { AnalyticsToggleSwitch.Click += value; }
            remove { AnalyticsToggleSwitch.Click -= value; }
        }

        public ScrollableContainer PageScrollableContainer {
            get { return ScrollableContainer; }
        }

        public bool AnalyticsEnabled {
            get {
                // IsChecked is nullable, so .Value throws InvalidOperationException if the switch
                // is ever in the null (indeterminate) state.
                return AnalyticsToggleSwitch.IsChecked.Value;
            }
            set {
                AnalyticsToggleSwitch.IsChecked = value;
                // The caption changes only through this setter. A user click updates IsChecked but
                // not the text, so the text follows only when code assigns this property.
                AnalyticsToggleSwitch.Content = value ? StringResources.wp7_drive_On : StringResources.wp7_drive_Off;
            }
        }
        #endregion

        #region Constructor

        public ImprovementProgramPage() {
            InitializeComponent();
        }

        #endregion

        #region Methods
        public void ShowGoOnlineDialog(Action action) {
            CommonDialogHelper.ShowGoOnlineDialog(StringResources.wp7_drive_go_online_to_open_internet_dlg, action, this);
        }
        #endregion
    }
}
