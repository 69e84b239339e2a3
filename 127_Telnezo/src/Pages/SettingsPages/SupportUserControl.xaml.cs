/*
 * Code-behind for a settings page control that only loads its XAML layout.
 */
namespace Telnezo.Pages.SettingsPages
{
    using System.Windows.Controls;

    public partial class SupportUserControl : UserControl
    {
        public SupportUserControl()
        {
            InitializeComponent();
        }
    }
}
