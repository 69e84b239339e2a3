/*
 * Navigates to the in-app purchase pages; the product variant first stores the chosen product ID
 * on the shared application model so it is in place before navigation starts.
 */
using Drive.FrameworkExtensions;
using Drive.Model;

namespace Drive.Presenters.CommonActions
{
    public static class OpenInAppPurchasingAction
    {
        /// <summary>
        /// Opens an IAP
        /// </summary>
        public static void OpenInAppPurchasePage()
        {
            NavigationHelper.Navigate("/Pages/InAppPurchasePage.xaml");
        }

        public static void OpenInAppPurchaseProductPage(string productId) 
        {
            ApplicationModel.Instance.SelectedProductId = productId;
            NavigationHelper.Navigate("/Pages/InAppPurchaseProductPage.xaml"); 
        }
    }
}
