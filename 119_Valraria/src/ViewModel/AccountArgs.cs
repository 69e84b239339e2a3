/*
 * Message payload naming a view; AccountViewModel loads account data only when it names the
 * account view.
 */
using Valraria.InfraStructure.Utilities;

namespace Valraria.ViewModel
{
    public class AccountArgs
    {
        private ViewHandler.Views targetView;

        public AccountArgs(ViewHandler.Views view)
        {
            targetView = view;
        }

        public ViewHandler.Views TargetView
        {
            get
            {
                return targetView;
            }
        }
    }
}
