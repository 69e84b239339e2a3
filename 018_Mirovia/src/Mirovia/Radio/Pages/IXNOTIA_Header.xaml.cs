/*
 * WPF user control code-behind whose only logic is loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Mirovia.Radio.Pages
{
    public partial class IXNOTIA_Header : UserControl
    {
        public IXNOTIA_Header()
        {
            // Builds the child elements declared in the XAML; without it the control renders
            // empty.
            InitializeComponent();
        }
    }
}
