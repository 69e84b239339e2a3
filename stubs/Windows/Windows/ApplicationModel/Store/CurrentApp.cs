// Stand-in for the phone's Windows.ApplicationModel.Store.CurrentApp (Windows Runtime): the app's store identity.
// The app id is the package's product id. There is no store here: nothing is listed, nothing is
// bought, and a purchase request is recorded and answered unpaid (only a test's own call,
// SetProductLicense, makes a product active).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PhoneHostRuntime;
using Windows.Foundation;

namespace Windows.ApplicationModel.Store
{
    public static class CurrentApp
    {
        private static readonly Dictionary<string, ProductLicense> licenses = new Dictionary<string, ProductLicense>();

        public static Guid AppId
        {
            get
            {
                Guid id;
                return Guid.TryParse(Package.Current.Id.ProductId, out id) ? id : Guid.Empty;
            }
        }

        public static LicenseInformation LicenseInformation
        {
            get { return new LicenseInformation(licenses); }
        }

        public static IAsyncOperation<ListingInformation> LoadListingInformationAsync()
        {
            return new global::System.Runtime.InteropServices.WindowsRuntime.TaskAsyncOperation<ListingInformation>(Task.FromResult(new ListingInformation()));
        }

        /// <summary>Recorded for the host; the store does not take payment here, so the product stays unpaid (the receipt is empty).</summary>
        public static IAsyncOperation<string> RequestProductPurchaseAsync(string productId, bool includeReceipt)
        {
            WindowsRecords.Add("store", "purchase " + productId + " (unpaid)");
            return new global::System.Runtime.InteropServices.WindowsRuntime.TaskAsyncOperation<string>(Task.FromResult(""));
        }

        /// <summary>For a test: makes the product bought (active) or not.</summary>
        public static void SetProductLicense(string productId, bool isActive)
        {
            licenses[productId] = new ProductLicense(productId, isActive);
        }
    }

    public sealed class LicenseInformation
    {
        internal LicenseInformation(Dictionary<string, ProductLicense> licenses)
        {
            ProductLicenses = new Dictionary<string, ProductLicense>(licenses);
        }

        public IReadOnlyDictionary<string, ProductLicense> ProductLicenses { get; private set; }
    }

    public sealed class ProductLicense
    {
        internal ProductLicense(string productId, bool isActive)
        {
            ProductId = productId;
            IsActive = isActive;
        }

        public string ProductId { get; private set; }
        public bool IsActive { get; private set; }
    }

    public sealed class ListingInformation
    {
        public IReadOnlyDictionary<string, ProductListing> ProductListings { get; } = new Dictionary<string, ProductListing>();
    }
}
