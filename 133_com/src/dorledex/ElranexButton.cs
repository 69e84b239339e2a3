using System.Windows;
using System.Windows.Controls;

namespace dorledex
{
    /// <summary>
    /// A button that shows ElranexButtonText and raises Select when it is clicked.
    /// </summary>
    public class ElranexButton : Button
    {
        public delegate void OnSelectEventHandler(object sender, RoutedEventArgs e);

        public event OnSelectEventHandler Select;

        public ElranexButton()
        {
            Click += (sender, e) =>
            {
                OnSelectEventHandler select = Select;
                if (select != null) select(this, e);
            };
        }

        public string ElranexButtonText
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
