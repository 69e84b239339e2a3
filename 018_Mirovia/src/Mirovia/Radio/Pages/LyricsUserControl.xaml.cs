/*
 * Shows song lyrics as a full-screen overlay, with an italic credit block appended below the text.
 * IsOpen drives two storyboards. Opening hides the app bar and system tray and grows the overlay
 * from the zero scale set in the constructor. Closing disables hit testing and shrinks the
 * overlay, and the completion handlers then collapse it and restore the bars, or re-enable hit
 * testing once it has expanded. A tap on the overlay closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Mirovia.Radio.Pages
{
    public partial class LyricsUserControl : UserControl
    {
        public LyricsUserControl(string lyrics, string writer, string copyright)
        {
            this.InitializeComponent();
            DataContext = BaseRadioApplication.PC;

            LyricsRoot.RenderTransform = new ScaleTransform()
            {
                ScaleX = 0.0,
                ScaleY = 0.0
            };

            TextBlock fineText = new TextBlock();
            fineText.Text = String.Format("\n{0}{1}\n\nPowered by LyricFind",
                string.IsNullOrEmpty(writer) ? "" : "Written by: " + writer,
                 string.IsNullOrEmpty(copyright) ? "" : "\n" + copyright
                 );
            fineText.FontStyle = FontStyles.Italic;
            fineText.FontFamily = new FontFamily("Segoe WP Light");
            fineText.TextWrapping = TextWrapping.Wrap;
            fineText.FontSize = 16;
            fineText.CacheMode = new BitmapCache();
            LyricsPopupText.Text = lyrics;
            LyricsPopupText.AppendTextBlock(fineText);
        }

        public bool IsOpen
        {
            // Still reads true during the shrink animation, since the root is collapsed only in
            // Hide_Completed.
            get { return LyricsRoot.Visibility == Visibility.Visible; }
            set
            {
                if (value)
                {
                    ShowSystemBars(false);
                    ExpandShow.Begin();
                    LyricsRoot.Visibility = Visibility.Visible;
                }
                else
                {
                    LyricsRoot.IsHitTestVisible = false;
                    ShrinkHide.Begin();
                }
            }
        }

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            IsOpen = false;
            // Marked handled so the tap is not treated as handled further along the gesture route.
            e.Handled = true;
        }

        private void Hide_Completed(object sender, EventArgs e)
        {
            ShowSystemBars(true);
            LyricsRoot.Visibility = Visibility.Collapsed;
        }

        private void Show_Completed(object sender, EventArgs e)
        {
            LyricsRoot.IsHitTestVisible = true;
        }

        private void ShowSystemBars(bool show)
        {
            PhoneApplicationPage mainPage = (BaseRadioApplication.getInstance().RootVisual as PhoneApplicationFrame).Content as PhoneApplicationPage;
            // On a page without an application bar, only the system tray is toggled.
            if (mainPage != null && mainPage.ApplicationBar != null)
            {
                mainPage.ApplicationBar.IsVisible = show;
            }
            SystemTray.IsVisible = show;
        }
    }
}
