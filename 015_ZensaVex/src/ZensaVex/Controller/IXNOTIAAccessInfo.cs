/*
 * Supplies the access-info type the launch controller assigns in its Init; it adds nothing to its
 * base class.
 */
namespace ZensaVex.Controller
{
    public class IXNOTIAAccessInfo : BaseRadioControllers.Controller.BaseAccessInfo
    {
	    public IXNOTIAAccessInfo()
	    {
	    }

    } // End Class
}
