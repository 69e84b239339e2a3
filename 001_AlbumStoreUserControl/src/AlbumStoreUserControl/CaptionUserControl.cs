using System;
using System.Globalization;
using System.Linq;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace AlbumStoreUserControl
{
    /// <summary>
    /// The shown item's caption over the bottom of the view: its text (or, where the user may add one, the
    /// add-caption label), capture date and location, and the back button.
    /// </summary>
    public class CaptionUserControl : UserControl
    {
        private const double CaptionHeight = 160;

        private readonly Grid m_layoutRoot = new Grid();
        private readonly TextBlock m_captionText = new TextBlock { Name = "CaptionText" };
        private readonly TextBlock m_dateText = new TextBlock { Name = "CaptureDateText" };
        private readonly TextBlock m_locationText = new TextBlock { Name = "CaptureLocationText" };
        private readonly Button m_backButton = new Button { Name = "BackButton" };
        private DateTime m_captureDate;

        public CaptionUserControl()
        {
            m_layoutRoot.Children.Add(m_captionText);
            m_layoutRoot.Children.Add(m_dateText);
            m_layoutRoot.Children.Add(m_locationText);
            m_layoutRoot.Children.Add(m_backButton);
            Content = m_layoutRoot;
            m_backButton.Click += (sender, e) => { if (OnBackPressed != null) OnBackPressed(this, EventArgs.Empty); };
        }

        public event EventHandler<EventArgs> OnBackPressed;

        public bool IsEditing { get; private set; }
        public bool CaptionEditingEnabled { get; set; }
        public string AddCaptionLabel { get; set; }

        public CultureInfo Locale { get; set; }

        public Style BackButtonStyle
        {
            get { return m_backButton.Style; }
            set { m_backButton.Style = value; }
        }

        public string CaptionText
        {
            get { return m_captionText.Text; }
            set { m_captionText.Text = value; }
        }

        public DateTime CaptureDate
        {
            get { return m_captureDate; }
            set
            {
                m_captureDate = value;
                m_dateText.Text = value == default(DateTime) ? string.Empty : value.ToString("D", Locale ?? CultureInfo.CurrentCulture);
            }
        }

        public string CaptureLocation
        {
            get { return m_locationText.Text; }
            set { m_locationText.Text = value ?? string.Empty; }
        }

        public Color CaptionColor
        {
            set { m_captionText.Foreground = new SolidColorBrush(value); }
        }

        /// <summary>
        /// An item without caption text shows the add-caption label where the caption may be edited, else nothing.
        /// </summary>
        public void ResetText()
        {
            m_captionText.Text = CaptionEditingEnabled && AddCaptionLabel != null ? AddCaptionLabel : string.Empty;
        }

        public void SetBackgroundGradient(Color start, Color end)
        {
            m_layoutRoot.Background = new SolidColorBrush(start);
        }

        public void FullScreenBackgroundOn()
        {
            Background = new SolidColorBrush(Colors.Black);
        }

        public void FullScreenBackgroundOff()
        {
            Background = null;
        }

        public void FadeIn()
        {
            Visibility = Visibility.Visible;
        }

        public void FadeOut()
        {
            Visibility = Visibility.Collapsed;
        }

        public void SlideOut()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The caption takes the bottom of the window, whatever its orientation.
        /// </summary>
        public void SetOrientation(DisplayOrientations orientation, Rect windowBounds)
        {
            Width = windowBounds.Width;
            Height = CaptionHeight;
            Margin = new Thickness(0, windowBounds.Height - CaptionHeight, 0, 0);
        }

        public bool IsControlHit(Point point)
        {
            return Visibility == Visibility.Visible && VisualTreeHelper.FindElementsInHostCoordinates(point, this).Any();
        }
    }
}
