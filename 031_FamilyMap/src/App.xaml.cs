using System;
using System.Windows;
using System.Windows.Navigation;
using DALVERO;
using LLDataManager;
using Microsoft.Phone.Controls;

namespace FamilyMap
{
    public partial class App : Application
    {
        /// <summary>The application's root frame; the app starts at the sign-in page.</summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            // The history of a member is grouped into the days of the account's time zone (the
            // managers start again at each sign-in, so this is handed on at every page).
            RootFrame.Navigated += delegate { HistoryManager.Instance.timeSector = TimeSector; };
            RootFrame.Navigate(new Uri("/CoreUI/LoginScreen/LoginPage.xaml", UriKind.Relative));
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        /// <summary>
        /// The time in the account's US time zone (AccountManager.Timezone, e.g. "US/Pacific"):
        /// its standard offset, plus an hour on the days of daylight saving time; a zone it does not
        /// know, or none, gives UTC.
        /// </summary>
        public DateTime ConvertTime(DateTime time)
        {
            string zone = AccountManager.Instance.Timezone;
            DateTime standard = time.ToUniversalTime().AddHours(TZDayLightSavingManager.BaseUtcOffset(zone));
            return DateTime.SpecifyKind(standard.AddHours(TZDayLightSavingManager.Instance.getDayLigtSavingOffset(standard, zone)), DateTimeKind.Unspecified);
        }

        /// <summary>The day a located position falls on, in days before today, both in the account's time zone.</summary>
        private int TimeSector(HistoryItemViewModel item)
        {
            int daysAgo = (ConvertTime(DateTime.Now).Date - ConvertTime(item.DateRecorded).Date).Days;
            item.HistoryCategory = (DayOfWeek)daysAgo;
            return daysAgo;
        }
    }
}
