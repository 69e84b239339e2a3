using System;
using System.Windows;
using System.Windows.Documents;
using Drive.Controls;

namespace Drive.Pages.Debug.Interfaces
{
    /// <summary>
    /// The debug menu.
    /// </summary>
    public interface IDebugMenuPage : Drive.FrameworkExtensions.IPage
    {
        ScrollableContainer PageScrollableContainer { get; }
        bool IsSignedIn { get; set; }
        int? SavedMcc { get; set; }
    }
}
