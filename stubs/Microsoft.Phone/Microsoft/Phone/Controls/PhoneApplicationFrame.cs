// Stands in for the phone's Microsoft.Phone.Controls.PhoneApplicationFrame (Microsoft.Phone.dll): the
// application's root frame, with the back stack, the hardware back key (which the host presses) and
// orientation changes, and the lock screen or a call covering the app (Obscured/Unobscured).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using PhoneHostRuntime;

[assembly: InternalsVisibleTo("PhoneHost")]

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : Frame
    {
        private PageOrientation orientation = PageOrientation.PortraitUp;

        public event EventHandler<CancelEventArgs> BackKeyPress;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        public event EventHandler<ObscuredEventArgs> Obscured;
        public event EventHandler Unobscured;

        public PageOrientation Orientation { get { return orientation; } }

        public IEnumerable<JournalEntry> BackStack { get { return NavigationService.BackStack; } }

        public JournalEntry RemoveBackEntry()
        {
            JournalEntry entry = NavigationService.RemoveBackEntry();
            PhoneApplicationPage page = entry != null ? entry.Content as PhoneApplicationPage : null;
            if (page != null) page.RemovedFromJournal(new JournalEntryRemovedEventArgs(entry));
            return entry;
        }

        /// <summary>The hardware back key: the frame and the page may cancel it; else the frame goes back, or the app closes.</summary>
        internal void PressBack()
        {
            CancelEventArgs e = new CancelEventArgs();
            EventHandler<CancelEventArgs> handler = BackKeyPress;
            if (handler != null) handler(this, e);
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            if (page != null) page.PressBack(e);
            if (e.Cancel) return;
            if (CanGoBack)
            {
                GoBack();
                return;
            }
            HostRecords.Add("app", "closed by the back key");
            // The app leaves its page for the Start screen, then closes.
            if (page != null) page.NavigatedFrom(new NavigationEventArgs(null, new Uri("app://external/"), NavigationMode.Back, false));
            if (PhoneApplicationService.Current != null) PhoneApplicationService.Current.Close();
            if (Application.Current != null) Application.Current.RaiseExit();
        }

        /// <summary>The lock screen (isLocked) or another screen, such as a call, now covers the app.</summary>
        internal void Obscure(bool isLocked)
        {
            EventHandler<ObscuredEventArgs> handler = Obscured;
            if (handler != null) handler(this, new ObscuredEventArgs(isLocked));
        }

        /// <summary>What covered the app is gone.</summary>
        internal void Unobscure()
        {
            EventHandler handler = Unobscured;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal void ChangeOrientation(PageOrientation newOrientation)
        {
            orientation = newOrientation;
            OrientationChangedEventArgs e = new OrientationChangedEventArgs(newOrientation);
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            if (page != null) page.ChangeOrientation(e);
            EventHandler<OrientationChangedEventArgs> handler = OrientationChanged;
            if (handler != null) handler(this, e);
        }
    }
}
