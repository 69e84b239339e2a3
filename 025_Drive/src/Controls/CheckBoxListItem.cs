using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Drive.Controls
{
    /// <summary>
    /// A settings row with a check box: a title, a line under it, and its on or off state.
    /// </summary>
    public class CheckBoxListItem : CheckBox
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(CheckBoxListItem), null);

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(CheckBoxListItem), new PropertyMetadata(null, (d, e) => ((CheckBoxListItem)d).Content = e.NewValue));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register("SubTitle", typeof(string), typeof(CheckBoxListItem), null);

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

        /// <summary>Shows the state and the line under the title as they are now set.</summary>
        public void UpdateToggle()
        {
            Content = Title;
        }
    }
}
