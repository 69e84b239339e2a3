/*
 * Code-behind for the main phone page, whose constructor only builds the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace NextGenTV
{
    public partial class MainPage : PhoneApplicationPage
    {

        public MainPage()
        {
            InitializeComponent();
        }

    }
}
