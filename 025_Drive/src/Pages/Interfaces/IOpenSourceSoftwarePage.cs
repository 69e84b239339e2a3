using Drive.FrameworkExtensions;
using System;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page OpenSourceSoftwarePage as its callers see it.
    /// </summary>
    public interface IOpenSourceSoftwarePage : Drive.FrameworkExtensions.IPage
    {
            void AddTextBlock(TextBlock textBlock);
    }
}
