/*
 * WPF user control whose content comes only from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Valraria.View.Main.Controls
{
    public partial class CategoriesControl : UserControl
    {
        public CategoriesControl()
        {
            // Loads the paired markup and builds its elements.
            InitializeComponent();
        }
    }
}
