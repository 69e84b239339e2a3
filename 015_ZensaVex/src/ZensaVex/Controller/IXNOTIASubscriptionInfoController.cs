/*
 * Subclass that adds nothing beyond calling BaseSubscriptionInfoController's constructor.
 */
using BaseRadioControllers.Controller;

namespace ZensaVex.Controller
{
    public class IXNOTIASubscriptionInfoController: BaseSubscriptionInfoController
    {
        public IXNOTIASubscriptionInfoController()
            :base()
        {
            
        }
    }
}
