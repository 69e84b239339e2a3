using System.Windows;
using Microsoft.Phone.Shell;

namespace FenreVo.Util
{
    /// <summary>
    /// Shows and hides a page's busy indicator in the system tray, with an optional label.
    /// </summary>
    public static class ProgressIndicatorHelper
    {
        public static void ShowProgressIndicator(DependencyObject page, string text)
        {
            SystemTray.SetProgressIndicator(page, new ProgressIndicator { IsVisible = true, IsIndeterminate = true, Text = text });
        }

        public static void HideProgressIndicator(DependencyObject page)
        {
            ProgressIndicator indicator = SystemTray.GetProgressIndicator(page);
            if (indicator != null)
            {
                indicator.IsVisible = false;
            }
        }
    }
}
