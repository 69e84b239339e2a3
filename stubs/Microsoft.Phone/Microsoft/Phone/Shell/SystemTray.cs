// Stands in for the phone's Microsoft.Phone.Shell.SystemTray (Microsoft.Phone.dll): the tray's state, set
// for the shell through the static properties or per page through the attached ones; nothing is drawn.
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));

        public static readonly DependencyProperty OpacityProperty =
            DependencyProperty.RegisterAttached("Opacity", typeof(double), typeof(SystemTray), new PropertyMetadata(1.0));

        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.RegisterAttached("BackgroundColor", typeof(Color), typeof(SystemTray), new PropertyMetadata(default(Color)));

        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.RegisterAttached("ForegroundColor", typeof(Color), typeof(SystemTray), new PropertyMetadata(default(Color)));

        public static readonly DependencyProperty ProgressIndicatorProperty =
            DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), new PropertyMetadata(null));

        static SystemTray()
        {
            IsVisible = true;
            Opacity = 1.0;
        }

        public static bool IsVisible { get; set; }

        public static double Opacity { get; set; }

        public static Color BackgroundColor { get; set; }

        public static Color ForegroundColor { get; set; }

        public static ProgressIndicator ProgressIndicator { get; set; }

        public static bool GetIsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(IsVisibleProperty);
        }

        public static void SetIsVisible(DependencyObject element, bool isVisible)
        {
            element.SetValue(IsVisibleProperty, isVisible);
        }

        public static double GetOpacity(DependencyObject element)
        {
            return (double)element.GetValue(OpacityProperty);
        }

        public static void SetOpacity(DependencyObject element, double opacity)
        {
            element.SetValue(OpacityProperty, opacity);
        }

        public static Color GetBackgroundColor(DependencyObject element)
        {
            return (Color)element.GetValue(BackgroundColorProperty);
        }

        public static void SetBackgroundColor(DependencyObject element, Color color)
        {
            element.SetValue(BackgroundColorProperty, color);
        }

        public static Color GetForegroundColor(DependencyObject element)
        {
            return (Color)element.GetValue(ForegroundColorProperty);
        }

        public static void SetForegroundColor(DependencyObject element, Color color)
        {
            element.SetValue(ForegroundColorProperty, color);
        }

        public static ProgressIndicator GetProgressIndicator(DependencyObject element)
        {
            return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty);
        }

        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator)
        {
            element.SetValue(ProgressIndicatorProperty, progressIndicator);
        }
    }
}
