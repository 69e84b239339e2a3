// Stand-in for the phone's Windows.ApplicationModel.Store.CurrentApp (Windows Runtime): the app's store identity.
// The app id is the package's product id. The store lists the app's in-app products from the file that
// PHONE_STORE_PRODUCTS names, one a line: "ProductId|Name|Description|FormattedPrice|ImageUri" (none without
// it). Nothing is bought: a purchase request is recorded and answered unpaid (only a test's own call,
// SetProductLicense, makes a product active).
using System;
using System.Collections.Generic;
using System.Linq;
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
            ListingInformation information = new ListingInformation();
            string file = Environment.GetEnvironmentVariable("PHONE_STORE_PRODUCTS");
            if (!string.IsNullOrEmpty(file) && global::System.IO.File.Exists(file))
                foreach (string[] f in global::System.IO.File.ReadAllLines(file).Select(l => l.Split('|')).Where(f => f.Length == 5 && f[0].Trim().Length > 0))
                    information.Listings[f[0].Trim()] = new ProductListing(f[0].Trim(), f[1].Trim(), f[2].Trim(), f[3].Trim(), new Uri(f[4].Trim(), UriKind.RelativeOrAbsolute));
            return new global::System.Runtime.InteropServices.WindowsRuntime.TaskAsyncOperation<ListingInformation>(Task.FromResult(information));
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
        internal readonly Dictionary<string, ProductListing> Listings = new Dictionary<string, ProductListing>();

        public IReadOnlyDictionary<string, ProductListing> ProductListings { get { return Listings; } }
    }
}
