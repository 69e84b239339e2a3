/*
 * Code-behind for a WPF user control with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Valraria.View.Main.Controls
{
    public partial class FeaturedControl : UserControl
    {
        public FeaturedControl()
        {
            // Builds the elements from the matching XAML.
            InitializeComponent();
        }
    }
}
