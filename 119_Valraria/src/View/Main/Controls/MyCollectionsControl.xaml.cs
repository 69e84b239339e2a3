/*
 * WPF user control defined entirely by its XAML, with no behavior here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Valraria.View.Main.Controls
{
    public partial class MyCollectionsControl : UserControl
    {
        public MyCollectionsControl()
        {
            // Loads the layout declared in XAML.
            InitializeComponent();
        }
    }
}
