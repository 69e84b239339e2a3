/*
 * WPF user control with no code beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Valraria.View.Main.Controls
{
    public partial class StaffPickControl : UserControl
    {
        public StaffPickControl()
        {
            // Must run before any named element is used.
            InitializeComponent();
        }
    }
}
