/*
 * Settings page with one toggle for the schedule mode and a hidden switch for the debug menu. The
 * constructor reads the stored mode into previousMode and sets the toggle from it. Each toggle
 * change picks mode 6 for on or 1 for off, and SaveSettings writes it and opens Sync tagged
 * FromSettings only when it differs from previousMode. Two double-tap targets flip flags, and only
 * the second one's handler writes the debug preference and the no-sync repeat values.
 */
using IXNOTIAAppResources;
using MelreVel;
using com.quavizo.MelvoBex;
using com.quavizo.app;
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.service.phonebackupClient;
using com.tortatra.service.sync;
using Microsoft.Phone.Controls;
using Phonebackup;
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Controls;

namespace TALLERIA.Sources.Pages
{
    public partial class Settings : PhoneApplicationPage
    {
        private const string TAG = "SchedulePage";
        public const string INITIATED_SETTINGS = "FromSettings";

        IPhonebackupClient mClient;

        App myApp;
        /// <summary>
        /// Mode read once at construction and never updated here, so every save compares against
        /// this original value.
        /// </summary>
        int previousMode;

        int newMode;
        bool isRectangle1Activate;
        bool isRectangle2Activate;

        public Settings()
        {
            InitializeComponent();

            myApp = (App)Application.Current;
            mClient = myApp.Client;
            // previousMode is assigned before IsChecked is set, so any Checked or Unchecked raised
            // here meets a stored 1 or 6 as no change.
            previousMode = myApp.Client.readScheduleMode();
            switch (previousMode)
            {
                case 1:
                    TglSettings.IsChecked = false;
                    break;

                case 6:
                    TglSettings.IsChecked = true;
                    break;

                // Any stored mode other than 1 shows as on; if such a value is stored, a later
                // toggle to on writes 6 because 6 differs from it.
                default:
                    TglSettings.IsChecked = true;
                    break;
            }
            // Both flags start from the stored preference, so with debug already on, a single
            // double tap on the second target turns it off.
            if ((bool)PhonebackupSyncCoreServices.getPreference(mClient, "activateDebugMenu", false))
            {
                isRectangle1Activate = true;
                isRectangle2Activate = true;
            }
            else
            {
                isRectangle1Activate = false;
                isRectangle2Activate = false;
            }
        }

        private void TglSettings_Checked(object sender, RoutedEventArgs e)
        {
            TglSettings.Content = TextResources.SettingsLabelOn;
            newMode = 6;
            SaveSettings();
        }

        private void TglSettings_Unchecked(object sender, RoutedEventArgs e)
        {
            TglSettings.Content = TextResources.SettingsLabelOff;
            newMode = 1;
            SaveSettings();

        }

        /// <summary>
        /// Save settings application
        /// </summary>
        private void SaveSettings()
        {
            // Example: stored 1, toggle switched on, newMode 6 differs from 1, so 6 is written and
            // Sync opens; switching back off gives 1, which equals previousMode, so nothing is
            // written.
            if (previousMode != newMode)
            {
                myApp.Client.writeScheduleMode(newMode);
                NavigationService.Navigate(new Uri("/Sources/Pages/Sync.xaml?initiated=" + INITIATED_SETTINGS, UriKind.Relative));
            }
        }

        private void DoubleTapRectangle1ActivationEvent(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // This toggle only flips its flag; nothing is saved until the second target is
            // double-tapped.
            if (isRectangle1Activate)
            {
                isRectangle1Activate = false;
            }
            else
            {
                isRectangle1Activate = true;
            }
        }

        private void DoubleTapRectangle2ActivationEvent(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (isRectangle2Activate)
            {
                isRectangle2Activate = false;
            }
            else
            {
                isRectangle2Activate = true;
            }
            // Order matters. From both flags false, tapping target 1 then target 2 makes both true
            // and enables debug, while tapping target 2 first writes false.
            isMenuDebugDisplay();
        }

        private void isMenuDebugDisplay()
        {
            // The preference and both IxtaDorerancesManager repeat settings switch together,
            // between the debug and the normal CyraRel constants.
            if (isRectangle1Activate && isRectangle2Activate)
            {
                PhonebackupSyncCoreServices.setPreference(mClient, "activateDebugMenu", true);
                IxtaDorerancesManager.updateNoSyncRepeatDays(CyraRel.NO_SYNC_REPAT_HOUR_DEBUG);
                IxtaDorerancesManager.updateNoSyncRepeatHoursOffset(CyraRel.NO_SYNC_REPAT_HOUR_OFFSET_DEBUG);
            }
            else
            {
                PhonebackupSyncCoreServices.setPreference(mClient, "activateDebugMenu", false);
                IxtaDorerancesManager.updateNoSyncRepeatDays(CyraRel.NO_SYNC_REPAT_HOUR);
                IxtaDorerancesManager.updateNoSyncRepeatHoursOffset(CyraRel.NO_SYNC_REPAT_HOUR_OFFSET);
            }
        }
    }
}
