/*
 * Radio-button control for list entries that show an image, a title and a subtitle, stored as
 * dependency properties so they can be bound and styled; Create builds a ready item from a
 * relative image path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Drive.Controls
{
    public class RadioButtonListItem : RadioButton
    {
        /// <summary>
        /// Registered with no metadata, so the default value is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(RadioButtonListItem), null);

        public static readonly DependencyProperty TitleProperty =
          DependencyProperty.Register("Title", typeof(string), typeof(RadioButtonListItem), null);

        public static readonly DependencyProperty SubTitleProperty =
          DependencyProperty.Register("SubTitle", typeof(string), typeof(RadioButtonListItem), null);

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

        /// <summary>
        /// Looks up its default template under the CheckBoxListItem type key rather than under its
        /// own type.
        /// </summary>
        public RadioButtonListItem()
        {
            DefaultStyleKey = typeof(CheckBoxListItem);
        }

        /// <summary>
        /// imagePath is read as a relative URI, and groupName ties the item to others so that only
        /// one item in the group stays checked.
        /// </summary>
        public static RadioButtonListItem Create(string title, string imagePath, string groupName)
        {
            var newItem = new RadioButtonListItem() 
            { 
                ImageSource = new BitmapImage(new Uri(imagePath, UriKind.Relative)),
                Title = title,
                GroupName = groupName
            };

            return newItem;
        }
    }
}
