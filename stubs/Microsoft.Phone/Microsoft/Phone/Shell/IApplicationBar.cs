// Stands in for the phone's Microsoft.Phone.Shell.IApplicationBar (Microsoft.Phone.dll).
using System;
using System.Collections;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        bool IsVisible { get; set; }

        bool IsMenuEnabled { get; set; }

        double Opacity { get; set; }

        Color BackgroundColor { get; set; }

        Color ForegroundColor { get; set; }

        ApplicationBarMode Mode { get; set; }

        IList Buttons { get; }

        IList MenuItems { get; }

        event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }
}
