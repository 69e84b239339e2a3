using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Media;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteEditTimeSelectorPage as its callers see it.
    /// </summary>
    public interface ICommuteEditTimeSelectorPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler CancelButtonClick;
        event EventHandler<SeletedTimeEventArgs> SelectedTimeChanged;
        string Minutes { get; set; }
        string AmPm { get; set; }
        bool IsAmPmVisible { get; }
        DateTime? Value { get; set; }
        void RemoveSelector(CommuteTimeSelector selector);
        void SetFlowDirection(FlowDirection flowDirection);
            event EventHandler OkButtonClick;
        string Hours { get; set; }
        void AddSelector(CommuteTimeSelector selector);
    }
}
