/*
 * Page that exposes its start-navigation button click as an event, so subscribers attach directly
 * to the button without reaching into the XAML control.
 */
using System.Windows;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;
using Drive.FrameworkExtensions;

namespace Drive.Pages
{
    public partial class DirectionsPage : ApplicationPage
    {
        public event RoutedEventHandler StartNavigationButtonClick
        {
            add { StartNavigationButton.Click += value; }
            remove { StartNavigationButton.Click -= value; }
        }

        public DirectionsPage()
        {
            this.InitializeComponent();
        }
    }
}
