// Stands in for the phone's System.Windows.Navigation.FragmentNavigationEventArgs (Silverlight): the fragment
// ("#name") of the URI a frame navigated to.
using System;

namespace System.Windows.Navigation
{
    public sealed class FragmentNavigationEventArgs : EventArgs
    {
        internal FragmentNavigationEventArgs(string fragment)
        {
            Fragment = fragment;
        }

        public string Fragment { get; private set; }
    }
}
