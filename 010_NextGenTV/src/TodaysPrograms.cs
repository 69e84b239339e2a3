/*
 * Phone page whose code-behind only loads its XAML-defined layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace NextGenTV
{
    public partial class TodaysPrograms : PhoneApplicationPage
    {
        public TodaysPrograms()
        {
            InitializeComponent();
        }
    }
}
