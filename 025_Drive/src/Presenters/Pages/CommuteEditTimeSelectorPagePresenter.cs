using System;
using System.Globalization;
using System.Windows.Navigation;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages;
using Drive.Pages.Interfaces;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Picks the commute's "to" time, or its back time (the query's time=back), in quarters of an hour:
    /// the selectors start at the time set (else now); saving takes their time into the model's
    /// CommuteEditInfo.
    /// </summary>
    public class CommuteEditTimeSelectorPagePresenter : ApplicationPagePresenter
    {
        private ICommuteEditTimeSelectorPage selectorPage;
        private bool isBackTime;

        public override void Setup(IPage page)
        {
            selectorPage = (ICommuteEditTimeSelectorPage)page;
            selectorPage.NavigatedTo += OnNavigatedTo;
            selectorPage.OkButtonClick += OnOkButtonClicked;
            selectorPage.CancelButtonClick += OnCancelButtonClicked;
            selectorPage.SelectedTimeChanged += OnSelectedTimeChanged;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            string time;
            isBackTime = selectorPage.QueryString.TryGetValue("time", out time) && time == "back";
            var info = ApplicationModel.Instance.CommuteEditInfo;
            DateTime shown = (isBackTime ? info.BackTime : info.ToTime) ?? DateTime.Now;
            selectorPage.Minutes = (shown.Minute / 15 * 15).ToString("00", CultureInfo.InvariantCulture);
            if (selectorPage.IsAmPmVisible)
            {
                selectorPage.Hours = ((shown.Hour + 11) % 12 + 1).ToString(CultureInfo.InvariantCulture);
                selectorPage.AmPm = shown.Hour < 12 ? "AM" : "PM";
            }
            else
            {
                selectorPage.Hours = shown.Hour.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void OnOkButtonClicked(object sender, EventArgs e)
        {
            int hour = int.Parse(selectorPage.Hours, CultureInfo.InvariantCulture);
            if (selectorPage.IsAmPmVisible)
                hour = hour % 12 + (selectorPage.AmPm == "PM" ? 12 : 0);
            int minute = int.Parse(selectorPage.Minutes, CultureInfo.InvariantCulture);
            selectorPage.Value = DateTime.Today.AddHours(hour).AddMinutes(minute);
            NavigationHelper.PopBack();
        }

        private void OnSelectedTimeChanged(object sender, SeletedTimeEventArgs e)
        {
            var info = ApplicationModel.Instance.CommuteEditInfo;
            if (isBackTime)
                info.BackTime = e.SelectedTime;
            else
                info.ToTime = e.SelectedTime;
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            NavigationHelper.PopBack();
        }
    }
}
