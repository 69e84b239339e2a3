/*
 * WPF user control whose layout is declared entirely in its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Valraria.View.Main.Controls
{
    public partial class ValrariaPlusControl : UserControl
    {
        public ValrariaPlusControl()
        {
            // Creates the elements of that layout.
            InitializeComponent();
        }
    }
}
