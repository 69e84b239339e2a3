// Replaces Coding4Fun's Coding4Fun.Toolkit.Controls.ToastPrompt: an in-app toast. Show records it for the host to print;
// it hides itself after MillisecondsUntilHidden (NoResponse), or on a tap (Ok), and then raises Completed.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Coding4Fun.Toolkit.Controls
{
    public class ToastPrompt : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ToastPrompt), new PropertyMetadata(""));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(ToastPrompt), new PropertyMetadata(""));
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ToastPrompt), null);
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(ToastPrompt), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(double), typeof(ToastPrompt), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ToastPrompt), new PropertyMetadata(Stretch.None));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(ToastPrompt), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty MillisecondsUntilHiddenProperty = DependencyProperty.Register("MillisecondsUntilHidden", typeof(int), typeof(ToastPrompt), new PropertyMetadata(4000));

        private DispatcherTimer timer;

        public ToastPrompt()
        {
            Tap += delegate { Close(PopUpResult.Ok); };
        }

        public event EventHandler<PopUpEventArgs<string, PopUpResult>> Completed;

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public string Message { get { return (string)GetValue(MessageProperty); } set { SetValue(MessageProperty, value); } }
        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }
        public double ImageWidth { get { return (double)GetValue(ImageWidthProperty); } set { SetValue(ImageWidthProperty, value); } }
        public double ImageHeight { get { return (double)GetValue(ImageHeightProperty); } set { SetValue(ImageHeightProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public int MillisecondsUntilHidden { get { return (int)GetValue(MillisecondsUntilHiddenProperty); } set { SetValue(MillisecondsUntilHiddenProperty, value); } }

        /// <summary>Whether the page's application bar stays shown under the toast.</summary>
        public bool IsAppBarVisible { get; set; }

        public bool IsOpen { get; private set; }

        public void Show()
        {
            IsOpen = true;
            string text = string.IsNullOrEmpty(Title) ? Message : Title + ": " + Message;
            PhoneHostRuntime.HostRecords.Add("toast", text);
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(MillisecondsUntilHidden);
            timer.Tick += delegate { Close(PopUpResult.NoResponse); };
            timer.Start();
        }

        public void Hide()
        {
            Close(PopUpResult.NoResponse);
        }

        private void Close(PopUpResult result)
        {
            if (!IsOpen)
            {
                return;
            }
            IsOpen = false;
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            EventHandler<PopUpEventArgs<string, PopUpResult>> handler = Completed;
            if (handler != null)
            {
                handler(this, new PopUpEventArgs<string, PopUpResult> { PopUpResult = result });
            }
        }
    }
}
