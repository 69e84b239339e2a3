/*
 * Busy indicator control that uses the IsBusyViewModel property, read at construction, as its data
 * context.
 */
using System.Windows;
using Nokia.CreativeStudio.ViewModel;
using Nokia.CreativeStudio.ViewModel.AutofacIntegration;

namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class IsBusyControl : AutofacAwareUserControl
    {
        public IsBusyViewModel IsBusyViewModel { get; set; }

        public IsBusyControl()
        {
            InitializeComponent();

            DataContext = IsBusyViewModel;
        }
    }
}
