// Replaces the phone toolkit's Microsoft.Phone.Controls.CustomMessageBox: a message box with two buttons and any
// content. Show records it for the host and keeps it among the open boxes; the host answers it through Dismiss(result),
// which raises Dismissing (which may cancel) and then Dismissed.
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class CustomMessageBox : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CustomMessageBox), null);
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(CustomMessageBox), null);
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(CustomMessageBox), null);
        public static readonly DependencyProperty LeftButtonContentProperty = DependencyProperty.Register("LeftButtonContent", typeof(object), typeof(CustomMessageBox), null);
        public static readonly DependencyProperty RightButtonContentProperty = DependencyProperty.Register("RightButtonContent", typeof(object), typeof(CustomMessageBox), null);
        public static readonly DependencyProperty IsLeftButtonEnabledProperty = DependencyProperty.Register("IsLeftButtonEnabled", typeof(bool), typeof(CustomMessageBox), new PropertyMetadata(true));
        public static readonly DependencyProperty IsRightButtonEnabledProperty = DependencyProperty.Register("IsRightButtonEnabled", typeof(bool), typeof(CustomMessageBox), new PropertyMetadata(true));
        public static readonly DependencyProperty IsFullScreenProperty = DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(CustomMessageBox), new PropertyMetadata(false));

        private static readonly List<CustomMessageBox> openBoxes = new List<CustomMessageBox>();

        public event EventHandler<DismissingEventArgs> Dismissing;

        public event EventHandler<DismissedEventArgs> Dismissed;

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public string Caption { get { return (string)GetValue(CaptionProperty); } set { SetValue(CaptionProperty, value); } }
        public string Message { get { return (string)GetValue(MessageProperty); } set { SetValue(MessageProperty, value); } }
        public object LeftButtonContent { get { return GetValue(LeftButtonContentProperty); } set { SetValue(LeftButtonContentProperty, value); } }
        public object RightButtonContent { get { return GetValue(RightButtonContentProperty); } set { SetValue(RightButtonContentProperty, value); } }
        public bool IsLeftButtonEnabled { get { return (bool)GetValue(IsLeftButtonEnabledProperty); } set { SetValue(IsLeftButtonEnabledProperty, value); } }
        public bool IsRightButtonEnabled { get { return (bool)GetValue(IsRightButtonEnabledProperty); } set { SetValue(IsRightButtonEnabledProperty, value); } }
        public bool IsFullScreen { get { return (bool)GetValue(IsFullScreenProperty); } set { SetValue(IsFullScreenProperty, value); } }

        /// <summary>The boxes shown and not yet dismissed, oldest first: what the host lists and answers.</summary>
        public static IList<CustomMessageBox> OpenBoxes
        {
            get { lock (openBoxes) { return openBoxes.ToArray(); } }
        }

        public void Show()
        {
            lock (openBoxes)
            {
                if (openBoxes.Contains(this))
                {
                    return;
                }
                openBoxes.Add(this);
            }
            PhoneHostRuntime.HostRecords.Add("messagebox", Describe());
        }

        /// <summary>Closes the box as the back key would.</summary>
        public void Dismiss()
        {
            Dismiss(CustomMessageBoxResult.None);
        }

        /// <summary>Closes the box as its left or right button (or back, for None) would. A disabled button does
        /// nothing; a Dismissing handler may cancel. Returns whether the box closed.</summary>
        public bool Dismiss(CustomMessageBoxResult result)
        {
            lock (openBoxes)
            {
                if (!openBoxes.Contains(this))
                {
                    return false;
                }
            }
            if ((result == CustomMessageBoxResult.LeftButton && (LeftButtonContent == null || !IsLeftButtonEnabled))
                || (result == CustomMessageBoxResult.RightButton && (RightButtonContent == null || !IsRightButtonEnabled)))
            {
                return false;
            }
            DismissingEventArgs dismissing = new DismissingEventArgs(result);
            EventHandler<DismissingEventArgs> dismissingHandler = Dismissing;
            if (dismissingHandler != null)
            {
                dismissingHandler(this, dismissing);
            }
            if (dismissing.Cancel)
            {
                return false;
            }
            lock (openBoxes)
            {
                openBoxes.Remove(this);
            }
            EventHandler<DismissedEventArgs> dismissedHandler = Dismissed;
            if (dismissedHandler != null)
            {
                dismissedHandler(this, new DismissedEventArgs(result));
            }
            return true;
        }

        private string Describe()
        {
            StringBuilder text = new StringBuilder();
            text.Append(Caption ?? Title ?? "");
            if (!string.IsNullOrEmpty(Message))
            {
                text.Append(" | ").Append(Message);
            }
            if (LeftButtonContent != null)
            {
                text.Append(" [left: ").Append(LeftButtonContent).Append(']');
            }
            if (RightButtonContent != null)
            {
                text.Append(" [right: ").Append(RightButtonContent).Append(']');
            }
            return text.ToString();
        }
    }
}
