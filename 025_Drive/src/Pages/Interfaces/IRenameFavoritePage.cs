using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page RenameFavoritePage as its callers see it.
    /// </summary>
    public interface IRenameFavoritePage : Drive.FrameworkExtensions.IPage
    {
        event TextChangedEventHandler NameTextChanged;
        string NameText { get; set; }
        void Setup(ApplicationBar applicationBar);
        void CloseSoftwareKeyboard();
    }
}
