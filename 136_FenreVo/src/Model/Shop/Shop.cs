using System.Collections.ObjectModel;

namespace FenreVo.Model.Shop
{
    /// <summary>
    /// The shop's front: its categories, the promoted ones, the publication lists and merchandising assets.
    /// </summary>
    public class Shop
    {
        public ObservableCollection<Category> ChildCategories { get; internal set; }
        public ObservableCollection<Category> PromotionalCategories { get; internal set; }
        public ObservableCollection<PublicationList> PublicationLists { get; internal set; }
        public ObservableCollection<MerchandisingAsset> MerchandisingAssets { get; internal set; }
    }
}
