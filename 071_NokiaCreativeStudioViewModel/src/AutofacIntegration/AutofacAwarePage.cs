/*
 * Hands each new page to AutofacIntegration.InjectPropertiesInto before any derived page's
 * constructor body runs.
 */
using Microsoft.Phone.Controls;

namespace Nokia.CreativeStudio.ViewModel.AutofacIntegration
{
    public class AutofacAwarePage : PhoneApplicationPage
    {
        public AutofacAwarePage()
        {
            AutofacIntegration.InjectPropertiesInto(this);
        }
    }
}
