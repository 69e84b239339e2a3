using System;
using System.Windows;
using System.Windows.Documents;
using Drive.Controls;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The first page of the first run: the notices and the start button.
    /// </summary>
    public interface IWelcomePage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler StartButtonClick;
        void ClearTexts();
        void AddTexts(Paragraph paragraph);
    }
}
