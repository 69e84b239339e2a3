using Drive.Common;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteEditTimePage as its callers see it.
    /// </summary>
    public interface ICommuteEditTimePage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<GestureEventArgs> TimeBackPickerTapped;
        event EventHandler<DateTimeValueChangedEventArgs> TimeToValueChanged;
        event EventHandler<DateTimeValueChangedEventArgs> TimeBackValueChanged;
        event RoutedEventHandler GoingBackCheckBoxClick;
            event EventHandler<GestureEventArgs> TimeToPickerTapped;
        bool GoingBackCheckBoxChecked { get; set; }
        void UpdateItems(CommuteEditInfo commuteEditInfo);
    }
}
