/*
 * Contract over store product listings: look up a product, check whether it has been bought, start
 * a purchase and activate every bought product.
 */
using System.Collections.Generic;
using Windows.ApplicationModel.Store;

namespace Drive.Services.Interfaces
{
    public interface IInAppPurchaseService
    {
        IEnumerable<ProductListing> ProductListings { get; }

        bool HasBeenBought(string productId);

        void PurchaseProductAsync(string productId);

        void ActivateAllBoughtProducts();

        ProductListing GetProduct(string productId);
    }
}
