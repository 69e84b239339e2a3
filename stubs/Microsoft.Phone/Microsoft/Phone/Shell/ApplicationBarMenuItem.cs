// Stands in for the phone's Microsoft.Phone.Shell.ApplicationBarMenuItem (Microsoft.Phone.dll): the host
// taps it through Tap, which raises Click when it is enabled.
using System;

namespace Microsoft.Phone.Shell
{
    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            IsEnabled = true;
        }

        public ApplicationBarMenuItem(string text)
            : this()
        {
            Text = text;
        }

        public event EventHandler Click;

        public bool IsEnabled { get; set; }

        public string Text { get; set; }

        public void Tap()
        {
            EventHandler handler = Click;
            if (IsEnabled && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
