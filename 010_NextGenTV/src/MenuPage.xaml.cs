/*
 * Code-behind for a user control that only loads its XAML layout and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NextGenTV
{
    public partial class MenuPage : UserControl
    {
        public MenuPage()
        {
            InitializeComponent();
        }
    }
}
