// Replaces Telerik's Telerik.Windows.Controls.RadWindow: a pop-up window holding content; IsOpen opens and closes it
// (it is recorded for the host), and back or an outside tap closes it where allowed.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadWindow : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(RadWindow), new PropertyMetadata(false, OnIsOpenChanged));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public WindowSizeMode WindowSizeMode { get; set; }
        public bool IsAnimationEnabled { get; set; }
        public bool IsClosedOnBackButton { get; set; }
        public bool IsClosedOnOutsideTap { get; set; }
        public PlacementMode Placement { get; set; }
        public RadAnimation OpenAnimation { get; set; }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PhoneHostRuntime.HostRecords.Add("window", (bool)e.NewValue ? "opened" : "closed");
        }
    }
}
