using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace AlbumStoreUserControl
{
    /// <summary>
    /// The previous and next buttons shown over the view for a mouse or pen; they are not hit-tested with the view.
    /// </summary>
    public class MouseOverlayUserControl : UserControl
    {
        public MouseOverlayUserControl()
        {
            var layoutRoot = new Grid();
            layoutRoot.Children.Add(PrevButton);
            layoutRoot.Children.Add(NextButton);
            Content = layoutRoot;
            IsHitTestVisible = false;
            Visibility = Visibility.Collapsed;
        }

        public Button PrevButton { get; } = new Button { Name = "PrevButton", HorizontalAlignment = HorizontalAlignment.Left };
        public Button NextButton { get; } = new Button { Name = "NextButton", HorizontalAlignment = HorizontalAlignment.Right };

        public void FadeIn()
        {
            Visibility = Visibility.Visible;
        }

        public void SetPrevButtonVisibility(Visibility visibility)
        {
            PrevButton.Visibility = visibility;
        }

        public void SetNextButtonVisibility(Visibility visibility)
        {
            NextButton.Visibility = visibility;
        }
    }
}
