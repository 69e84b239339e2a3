/*
 * Wraps a single Coding4Fun ToastPrompt so callers can set its text or image, show it, and be told
 * when it is tapped or finishes. The brush fields are read from application resources during
 * construction, and the constructor then hooks the prompt's Completed and Tap events. A caller
 * assigns toastTapDelegate or toastCompleteDelegate, calls ToastWithText or ToastWithImageAdText
 * to fill the prompt, then calls ShowToast. Both callbacks receive this handler and the current
 * toastType, so a receiver can tell which toast fired.
 */
using CyvoTro;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using static CyvoTro.Constants;
using Microsoft.Phone.Shell;
using Coding4Fun.Toolkit.Controls;
using System.Windows.Media.Imaging;

namespace LLDataManager
{
    public class ToastHandler
    {
        private Object tag;

        public delegate void ToastTapped(object sender, TWP8ToastType type);

        public ToastTapped toastTapDelegate;

        public Object Tag { get { return tag; } set { tag = value; } }

        public delegate void ToastComplete(object sender, TWP8ToastType type);

        public ToastComplete toastCompleteDelegate;

        /// <summary>
        /// Field initializers run before the constructor body, so these resource lookups must
        /// succeed when the handler is created; the cast fails if the resource is absent or not a
        /// SolidColorBrush.
        /// </summary>
        public SolidColorBrush toastbackgroundColor = (SolidColorBrush)Application.Current.Resources["ToastBackgroundColor"];
        public SolidColorBrush toastForegroundColor = (SolidColorBrush)Application.Current.Resources["ToastForegroundColor"];

        private ToastPrompt toast;
        /// <summary>
        /// Starts as None and is passed unchanged to both callbacks; code in the same assembly sets
        /// it before showing to mark which toast this is.
        /// </summary>
        internal TWP8ToastType toastType = TWP8ToastType.None;

        public ToastHandler()
        {
            toast = new ToastPrompt();

            toast.Background = toastbackgroundColor;
            toast.Foreground = toastForegroundColor;


            // Both handlers are wired once here, so reusing the same handler for several toasts
            // keeps a single subscription.
            toast.Completed += new EventHandler<PopUpEventArgs<String, PopUpResult>>(ToastCompleted);
            toast.Tap += ToastTap;

        }


        /// <summary>
        /// Applies the shared style, hides the app bar, and sets the message plus a 10 by 10 image
        /// loaded from the given path, which may be relative or absolute.
        /// </summary>
        public void ToastWithImageAdText(String imgSrc, String msg)
        {
            Style style = (Style)Application.Current.Resources["ToastStyleWithImageAdText"];
            toast.Style = style;

            toast.IsAppBarVisible = false;

            toast.Message = msg;
            toast.ImageHeight = 10;
            toast.ImageWidth = 10;
            toast.TextWrapping = TextWrapping.Wrap;
            toast.Stretch = Stretch.Uniform;

            toast.ImageSource = new BitmapImage(new Uri(imgSrc, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Uses the same style resource as the image variant but leaves the image properties
        /// untouched, so an image set by an earlier call on this handler stays on the prompt.
        /// </summary>
        public void ToastWithText(String msg)
        {
            Style style = (Style)Application.Current.Resources["ToastStyleWithImageAdText"];
            toast.Style = style;
            toast.IsAppBarVisible = false;

            toast.Message = msg;

            toast.TextWrapping = TextWrapping.Wrap;
            toast.Stretch = Stretch.Uniform;

        }

        public void ShowToast()
        {
            toast.Show();
        }

        private void ToastCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // Each callback is optional; a null delegate means the event is ignored.
            if (toastCompleteDelegate != null)
                toastCompleteDelegate(this, toastType);
        }

        private void ToastTap(object sender, GestureEventArgs e)
        {
            ToastPrompt a = (ToastPrompt)sender;
            if (toastTapDelegate != null)
                toastTapDelegate(this, toastType);
        }

        private void AdjustSystemTray(Boolean isVisible = true, Double opacity = 1)
        {
            SystemTray.IsVisible = isVisible;
            SystemTray.Opacity = opacity;
        }
    }
}
