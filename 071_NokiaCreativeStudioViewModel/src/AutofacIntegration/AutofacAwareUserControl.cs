/*
 * Hands each new user control to AutofacIntegration.InjectPropertiesInto before any derived
 * control's constructor body runs.
 */
using System.Windows.Controls;

namespace Nokia.CreativeStudio.ViewModel.AutofacIntegration
{
    public class AutofacAwareUserControl : UserControl
    {
        public AutofacAwareUserControl()
        {
            AutofacIntegration.InjectPropertiesInto(this);
        }
    }
}
