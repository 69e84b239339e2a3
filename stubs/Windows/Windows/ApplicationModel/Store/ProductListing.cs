// Stand-in for the phone's Windows.ApplicationModel.Store.ProductListing (Windows Runtime): an in-app product as the store lists it.
// Only the store makes these (CurrentApp lists them from its PHONE_STORE_PRODUCTS file).
using System;

namespace Windows.ApplicationModel.Store
{
    public sealed class ProductListing
    {
        internal ProductListing(string productId, string name, string description, string formattedPrice, Uri imageUri)
        {
            ProductId = productId;
            Name = name;
            Description = description;
            FormattedPrice = formattedPrice;
            ImageUri = imageUri;
        }

        public string ProductId { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string FormattedPrice { get; private set; }

        public Uri ImageUri { get; private set; }
    }
}
