/*
 * Turns taps on five menu entries into calls to delegates the host supplies, so the decision about
 * what each entry does stays outside the control. Each tap handler invokes its matching callback
 * field only when one has been assigned.
 */
using System.Windows;
using System.Windows.Controls;

namespace FamilyMap.UI
{
    public partial class MainMenuUC : UserControl
    {
        /// <summary>
        /// Each field starts null and stays so until the host assigns it, and while it is null a
        /// tap on its entry does nothing.
        /// </summary>
        public PlacesTapped placesTappedCallback = null;
        public SchedulesTapped schedulesTappedCallback = null;
        public HitoryTapped historyTappedCallback = null;
        public SettingsTapped settingsTappedCallback = null;
        public LogoutTapped logoutTappedCallback = null;

        public MainMenuUC()
        {
            InitializeComponent();
        }

        private void Places_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
             // The null check lets a host leave entries unwired without a tap throwing
             // NullReferenceException.
             if (placesTappedCallback != null)
                placesTappedCallback();
        }

        private void Schedules_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (schedulesTappedCallback != null)
                schedulesTappedCallback();
        }

        private void History_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (historyTappedCallback != null)
                historyTappedCallback();
        }

        private void Settings_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (settingsTappedCallback != null)
                settingsTappedCallback();
        }

        private void Logout_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (logoutTappedCallback != null)
                logoutTappedCallback();
        }
    }
}
