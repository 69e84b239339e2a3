/*
 * Code-behind for a phone page whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace NextGenTV
{
    public partial class LiveDetails : PhoneApplicationPage
    {
        public LiveDetails()
        {
            InitializeComponent();
        }


    }
}
