// Stands in for the phone's Microsoft.Phone.Shell.ApplicationBar (Microsoft.Phone.dll): a page's buttons
// and menu items as plain lists; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public sealed class ApplicationBar : IApplicationBar
    {
        private readonly List<object> buttons = new List<object>();
        private readonly List<object> menuItems = new List<object>();

        public ApplicationBar()
        {
            IsVisible = true;
            IsMenuEnabled = true;
            Opacity = 1.0;
        }

        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        public bool IsVisible { get; set; }

        public bool IsMenuEnabled { get; set; }

        public double Opacity { get; set; }

        public Color BackgroundColor { get; set; }

        public Color ForegroundColor { get; set; }

        public ApplicationBarMode Mode { get; set; }

        public IList Buttons
        {
            get { return buttons; }
        }

        public IList MenuItems
        {
            get { return menuItems; }
        }

        // The host opens or closes the menu; the bar reports it as the phone does.
        public void SetMenuVisible(bool isMenuVisible)
        {
            EventHandler<ApplicationBarStateChangedEventArgs> handler = StateChanged;
            if (handler != null)
            {
                handler(this, new ApplicationBarStateChangedEventArgs(isMenuVisible));
            }
        }
    }
}
