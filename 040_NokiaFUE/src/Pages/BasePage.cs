/*
 * Base page that lays out right-to-left for three UI cultures, swallows the hardware back key,
 * shows a localized connection error box, and animates a grid named "AppBar" in or out. ShowAppBar
 * and HideAppBar each look the grid up by name, build a storyboard and queue it on the dispatcher.
 * Both return quietly when no Grid of that name exists. Their Y animations target a
 * TranslateTransform as RenderTransform, so the AppBar and its buttons need one.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Nokia.FUELib.L10n.Resx;

namespace Nokia.FUE.Pages
{
    public class BasePage : PhoneApplicationPage
    {
	
		/// <summary>
		/// Constructor.
		/// </summary>
		public BasePage()
		{
			// Only these exact culture names switch to right-to-left; a name such as "ar-EG" stays
			// left-to-right.
			bool isRightToLeft = Thread.CurrentThread.CurrentUICulture.Name == "ar-SA" || Thread.CurrentThread.CurrentUICulture.Name == "fa-IR" || Thread.CurrentThread.CurrentUICulture.Name == "he-IL";
			this.FlowDirection = isRightToLeft ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
		}

		/// <summary>
		/// Ignores back key press.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
		{
			base.OnBackKeyPress(e);
			// Cancelling after the base call keeps the back key from navigating away from the
			// page.
			e.Cancel = true;
		}
		
		/// <summary>
		/// Shows connection error message box.
		/// </summary>
		public MessageBoxResult ShowConnectionErrorMessageBox()
		{
			return MessageBox.Show(AppResources.NwwpFUEConnectionErrorDialogText, AppResources.NwwpFUEConnectionErrorDialogTitleText, MessageBoxButton.OK);
		}

		/// <summary>
		/// No-op handler attached to Completed when the caller passes no callback; HideAppBar uses
		/// it too.
		/// </summary>
		private static EventHandler _showCompleted = (s, a) => { };
        public void ShowAppBar(EventHandler callback = null)
        {
            var appBar = (FindName("AppBar") as Grid);
            if (appBar == null) return;
            var sb = new Storyboard();

            sb.Completed += (callback != null ? callback : _showCompleted);
			// The bar starts fully transparent so it stays hidden during the 150 ms storyboard
			// delay before the fade begins.
			appBar.Opacity = 0d;
            // Light theme gets one fixed opaque background, any other theme the other.
            if ((Visibility)this.Resources["PhoneLightThemeVisibility"] == Visibility.Visible)
            {
                appBar.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xDC, 0xDC, 0xDC));
            }
            else
            {
                appBar.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x19, 0x19, 0x19));
            }
            // After the 150 ms delay the bar rises 100 units over 200 ms while fading in over 150
            // ms.
            sb.BeginTime = TimeSpan.FromMilliseconds(150);
            var da = new DoubleAnimation();
            da.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            da.From = 100;
            da.To = 0;
            Storyboard.SetTarget(da, appBar);
            Storyboard.SetTargetProperty(da, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
            sb.Children.Add(da);
            var da1 = new DoubleAnimation();
            da1.Duration = new Duration(TimeSpan.FromMilliseconds(150));
            da1.From = 0;
            da1.To = 1;
            Storyboard.SetTarget(da1, appBar);
            Storyboard.SetTargetProperty(da1, new PropertyPath("Opacity"));
            sb.Children.Add(da1);
            var easing = new BackEase();
            easing.Amplitude = 0.5;
            easing.EasingMode = EasingMode.EaseOut;

            // i staggers the buttons: the first starts at 0 ms, the second at 50 ms, the third at
            // 100 ms, each rising 100 units over 400 ms with a back-ease overshoot.
            var i = 0;
            foreach (UIElement item in appBar.Children)
            {
                // Exact type match, so subclasses of Button and other children are not animated.
                if (item.GetType() == typeof(Button))
                {
                    var da2 = new DoubleAnimation();
                    da2.BeginTime = TimeSpan.FromMilliseconds(i);
                    da2.Duration = new Duration(TimeSpan.FromMilliseconds(400));
                    da2.From = 100;
                    da2.To = 0;
                    da2.EasingFunction = easing;
                    Storyboard.SetTarget(da2, item);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
                    sb.Children.Add(da2);
                    i += 50;
                }
            }
            // Queued rather than started here, so the storyboard begins after this method returns.
            Dispatcher.BeginInvoke(() => sb.Begin());
        }

        public void HideAppBar(EventHandler callback = null)
        {
            var appBar = (FindName("AppBar") as Grid);
            if (appBar == null) return;
            var sb = new Storyboard();

            // Unlike ShowAppBar there is no delay and the buttons get no separate animation; the
            // bar drops 100 units and fades out in 100 ms.
            sb.Completed += (callback != null ? callback : _showCompleted);

            var da = new DoubleAnimation();
            da.Duration = new Duration(TimeSpan.FromMilliseconds(100));
            da.From = 0;
            da.To = 100;
            Storyboard.SetTarget(da, appBar);
            Storyboard.SetTargetProperty(da, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
            sb.Children.Add(da);
            var da1 = new DoubleAnimation();
            da1.Duration = new Duration(TimeSpan.FromMilliseconds(100));
            da1.From = 1;
            da1.To = 0;
            Storyboard.SetTarget(da1, appBar);
            Storyboard.SetTargetProperty(da1, new PropertyPath("Opacity"));
            sb.Children.Add(da1);
			
            Dispatcher.BeginInvoke(() => sb.Begin());
        }
    }
}
