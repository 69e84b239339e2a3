using System;
using System.Collections.Generic;
using System.Linq;
using Drive.Services.Interfaces;
using Windows.ApplicationModel.Store;

namespace Drive.Services
{
    /// <summary>
    /// The app's in-app products from the phone's store: what it lists, what was bought, and a
    /// purchase request; bought products turn their features on at start.
    /// </summary>
    public class InAppPurchaseService : IInAppPurchaseService
    {
        private List<ProductListing> listings = new List<ProductListing>();

        public InAppPurchaseService()
        {
            LoadListings();
        }

        public IEnumerable<ProductListing> ProductListings { get { return listings; } }

        public bool HasBeenBought(string productId)
        {
            ProductLicense license;
            return CurrentApp.LicenseInformation.ProductLicenses.TryGetValue(productId, out license) && license.IsActive;
        }

        public async void PurchaseProductAsync(string productId)
        {
            await CurrentApp.RequestProductPurchaseAsync(productId, false);
            ActivateAllBoughtProducts();
        }

        /// <summary>Each bought product's feature: the products are the app's feature switches by name.</summary>
        public void ActivateAllBoughtProducts()
        {
            foreach (var license in CurrentApp.LicenseInformation.ProductLicenses.Values.Where(l => l.IsActive))
            {
                Utils.FeatureSwitcher.Feature feature;
                if (Enum.TryParse(license.ProductId, out feature))
                    Utils.FeatureSwitcher.SetEnabled(feature, true);
            }
        }

        public ProductListing GetProduct(string productId)
        {
            return listings.FirstOrDefault(l => l.ProductId == productId);
        }

        private async void LoadListings()
        {
            var information = await CurrentApp.LoadListingInformationAsync();
            listings = information.ProductListings.Values.ToList();
        }
    }
}
