using Drive.Controls;
using Drive.FrameworkExtensions;
using System;
using System.Windows.Controls;

namespace Drive.Pages.MapOptions.Interfaces
{
    /// <summary>
    /// The page PoiCategoryPage as its callers see it.
    /// </summary>
    public interface IPoiCategoryPage : Drive.FrameworkExtensions.IPage
    {
        ScrollableContainer PageScrollableContainer { get; }
        void AddPoiCategoryListItem(CheckBoxListItem listElement);
    }
}
