using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Drive.Controls
{
    /// <summary>
    /// A row of the app's lists and settings: an image, a title and a line under it; tapping it
    /// clicks it. Its content is its title.
    /// </summary>
    public class ListItem : Button
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ListItem), null);

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ListItem), new PropertyMetadata(null, (d, e) => ((ListItem)d).Content = e.NewValue));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register("SubTitle", typeof(string), typeof(ListItem), null);

        public ImageSource ImageSource
        {
            get { return GetValue(ImageSourceProperty) as ImageSource; }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string SubTitle
        {
            get { return (string)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }
    }
}
