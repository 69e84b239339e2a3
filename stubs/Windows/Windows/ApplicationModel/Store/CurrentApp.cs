// Stand-in for the phone's Windows.ApplicationModel.Store.CurrentApp (Windows Runtime): the app's store identity.
// The app id is the package's product id.
using System;

namespace Windows.ApplicationModel.Store
{
    public static class CurrentApp
    {
        public static Guid AppId
        {
            get
            {
                Guid id;
                return Guid.TryParse(Package.Current.Id.ProductId, out id) ? id : Guid.Empty;
            }
        }
    }
}
