using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// When the commute leaves (its "to" time) and, when the way back is checked, when it returns,
    /// kept in the model's CommuteEditInfo. A time is picked on the time selector page, or set on the
    /// picker itself.
    /// </summary>
    public class CommuteEditTimePagePresenter : ApplicationPagePresenter
    {
        private ICommuteEditTimePage timePage;
        private CommuteEditInfo commuteEditInfo;

        public override void Setup(IPage page)
        {
            timePage = (ICommuteEditTimePage)page;
            timePage.NavigatedTo += OnNavigatedTo;
            timePage.TimeToPickerTapped += OnTimeToPickerTapped;
            timePage.TimeBackPickerTapped += OnTimeBackPickerTapped;
            timePage.TimeToValueChanged += OnTimeToValueChanged;
            timePage.TimeBackValueChanged += OnTimeBackValueChanged;
            timePage.GoingBackCheckBoxClick += OnGoingBackCheckBoxClicked;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            commuteEditInfo = ApplicationModel.Instance.CommuteEditInfo;
            if (e.NavigationMode == NavigationMode.New)
                timePage.GoingBackCheckBoxChecked = commuteEditInfo.BackTime.HasValue;
            timePage.UpdateItems(commuteEditInfo);
        }

        private void OnTimeToPickerTapped(object sender, GestureEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/CommuteEditTimeSelectorPage.xaml?time=to");
        }

        private void OnTimeBackPickerTapped(object sender, GestureEventArgs e)
        {
            if (timePage.GoingBackCheckBoxChecked)
                NavigationHelper.Navigate("/Pages/CommuteEditTimeSelectorPage.xaml?time=back");
        }

        private void OnTimeToValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {
            if (commuteEditInfo.ToTime == e.NewDateTime)
                return;
            commuteEditInfo.ToTime = e.NewDateTime;
            timePage.UpdateItems(commuteEditInfo);
        }

        private void OnTimeBackValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {
            if (commuteEditInfo.BackTime == e.NewDateTime || !timePage.GoingBackCheckBoxChecked)
                return;
            commuteEditInfo.BackTime = e.NewDateTime;
            timePage.UpdateItems(commuteEditInfo);
        }

        /// <summary>
        /// Without the way back the commute has no back time.
        /// </summary>
        private void OnGoingBackCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            if (!timePage.GoingBackCheckBoxChecked)
                commuteEditInfo.BackTime = null;
            timePage.UpdateItems(commuteEditInfo);
        }
    }
}
