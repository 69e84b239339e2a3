/*
 * Page with no logic beyond loading its XAML-defined component tree.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;


namespace NextGenTV
{
    public partial class Downloads : PhoneApplicationPage
    {
        public Downloads()
        {
            InitializeComponent();
        }
    }
}
