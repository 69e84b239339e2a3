/*
 * Code-behind for a user control that only loads its XAML-defined content through
 * InitializeComponent and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GoogleAnalytics;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Shell;
using dorledex;
using dorledex.CustomControls;


namespace NextGenTV
{
    public partial class LiveHomePage : UserControl
    {
        public LiveHomePage()
        {
            InitializeComponent();

            
        }
    }
}
