// Replaces the phone toolkit's Microsoft.Phone.Controls.ToggleSwitch: an on/off switch with a header. A tap (the host's
// tap) flips IsChecked; a change of IsChecked raises Checked or Unchecked, and the tap raises Click. Until the app sets
// Content, the content is "On" or "Off" after IsChecked.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class ToggleSwitch : ContentControl
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleSwitch), new PropertyMetadata(false, OnIsCheckedChanged));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ToggleSwitch), null);
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(ToggleSwitch), null);

        private bool contentSet;

        public ToggleSwitch()
        {
            Content = "Off";
            contentSet = false;
            Tap += delegate
            {
                if (!IsEnabled)
                {
                    return;
                }
                IsChecked = IsChecked != true;
                EventHandler<RoutedEventArgs> handler = Click;
                if (handler != null)
                {
                    handler(this, new RoutedEventArgs());
                }
            };
        }

        public event EventHandler<RoutedEventArgs> Checked;

        public event EventHandler<RoutedEventArgs> Unchecked;

        public event EventHandler<RoutedEventArgs> Click;

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            contentSet = true;
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleSwitch toggle = (ToggleSwitch)d;
            if (!toggle.contentSet)
            {
                toggle.Content = (bool?)e.NewValue == true ? "On" : "Off";
                toggle.contentSet = false;
            }
            EventHandler<RoutedEventArgs> handler = (bool?)e.NewValue == true ? toggle.Checked : toggle.Unchecked;
            if (handler != null)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                args.OriginalSource = toggle;
                handler(toggle, args);
            }
        }
    }
}
