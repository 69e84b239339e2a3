using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteListPage as its callers see it.
    /// </summary>
    public interface ICommuteListPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler CreateCommuteButtonClick;
        event EventHandler<PivotItem> PivotSelectionChanged;
        List<PivotItem> PivotItems { set; }
        void SetupAllCommuteItems(List<UIElement> items);
        void SelectPivot(PivotItem pivotItem);
    }
}
