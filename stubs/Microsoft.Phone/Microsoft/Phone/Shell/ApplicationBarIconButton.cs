// Stands in for the phone's Microsoft.Phone.Shell.ApplicationBarIconButton (Microsoft.Phone.dll): the host
// taps it through Tap, which raises Click when it is enabled.
using System;

namespace Microsoft.Phone.Shell
{
    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public ApplicationBarIconButton()
        {
        }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }
}
