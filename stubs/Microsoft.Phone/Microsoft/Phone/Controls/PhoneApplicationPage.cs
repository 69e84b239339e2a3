// Stands in for the phone's Microsoft.Phone.Controls.PhoneApplicationPage (Microsoft.Phone.dll): a page
// with its application bar, state, orientation and the back key, told by the frame.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(PageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(PageOrientation.PortraitUp));
        public static readonly DependencyProperty SupportedOrientationsProperty = DependencyProperty.Register("SupportedOrientations", typeof(SupportedPageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(SupportedPageOrientation.Portrait));
        public static readonly DependencyProperty ApplicationBarProperty = DependencyProperty.Register("ApplicationBar", typeof(IApplicationBar), typeof(PhoneApplicationPage), new PropertyMetadata(null));

        private readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public PageOrientation Orientation
        {
            get { return (PageOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public SupportedPageOrientation SupportedOrientations
        {
            get { return (SupportedPageOrientation)GetValue(SupportedOrientationsProperty); }
            set { SetValue(SupportedOrientationsProperty, value); }
        }

        public IApplicationBar ApplicationBar
        {
            get { return (IApplicationBar)GetValue(ApplicationBarProperty); }
            set { SetValue(ApplicationBarProperty, value); }
        }

        public IDictionary<string, object> State { get { return state; } }

        public event EventHandler<CancelEventArgs> BackKeyPress;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) { }

        protected virtual void OnRemovedFromJournal(JournalEntryRemovedEventArgs e) { }

        internal void PressBack(CancelEventArgs e)
        {
            EventHandler<CancelEventArgs> handler = BackKeyPress;
            if (handler != null) handler(this, e);
            OnBackKeyPress(e);
        }

        internal void ChangeOrientation(OrientationChangedEventArgs e)
        {
            Orientation = e.Orientation;
            OnOrientationChanged(e);
            EventHandler<OrientationChangedEventArgs> handler = OrientationChanged;
            if (handler != null) handler(this, e);
        }

        internal void RemovedFromJournal(JournalEntryRemovedEventArgs e) { OnRemovedFromJournal(e); }
    }
}
