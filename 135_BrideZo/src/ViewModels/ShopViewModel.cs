using System.Collections.ObjectModel;

namespace BrideZo.ViewModels.Shop
{
    /// <summary>
    /// A publication offered in the shop, as the shop's lists show it.
    /// </summary>
    public class ProductViewModel
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// The shop's products, which the app creates on first use.
    /// </summary>
    public class ShopViewModel
    {
        public ShopViewModel()
        {
            Products = new ObservableCollection<ProductViewModel>();
        }

        public ObservableCollection<ProductViewModel> Products { get; private set; }
    }
}
