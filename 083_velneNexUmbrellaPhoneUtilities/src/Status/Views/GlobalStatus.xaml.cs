/*
 * A status bar control that takes its DataContext from the IStatusAggregator resolved through the
 * service locator and sets its width to the application's content width when constructed.
 */
using System.Windows.Controls;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Practices.ServiceLocation;
using System.Windows;

namespace velneNex.Umbrella.Phone.Utilities.Status.Views
{
    public partial class GlobalStatus : UserControl
    {
        PhoneApplicationFrame _rootFrame;

        public GlobalStatus(PhoneApplicationFrame rootFrame)
        {
            _rootFrame = rootFrame;

            InitializeComponent();

            var statusAggregator = ServiceLocator.Current.GetInstance<IStatusAggregator>();

            DataContext = statusAggregator;

            SetSize();
        }

        private void SetSize()
        {
            Width = Application.Current.Host.Content.ActualWidth;
        }
    }
}
