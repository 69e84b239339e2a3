/*
 * Shows details for the product whose id is held in the shared application model, and goes
 * straight back if it has already been bought. Buy starts a purchase of the shown listing, and
 * Cancel clears the selected id and pops back.
 */
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Services.Interfaces;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Drive.Pages
{
	public partial class InAppPurchaseProductPage : PhoneApplicationPage
	{
		private IInAppPurchaseService inAppPurchase;
		private Windows.ApplicationModel.Store.ProductListing productListing;

		public InAppPurchaseProductPage()
		{
			this.InitializeComponent();
			this.inAppPurchase = ApplicationContext.Services.InAppPurchaser;
		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			string productId = ApplicationModel.Instance.SelectedProductId;
			if (this.inAppPurchase.HasBeenBought(productId))
			{
				NavigateBack();
			}
			else
			{
				// productListing is set only here, so OnBuyClicked relies on this branch having
				// run.
				this.productListing = this.inAppPurchase.GetProduct(productId);

				this.ProductIcon.Source = new BitmapImage { UriSource = productListing.ImageUri };
				this.ProductTitle.Text = productListing.Name;
				this.ProductPrice.Text = productListing.FormattedPrice;
				this.ProductDescription.Text = productListing.Description;
			}
		}

		private static void NavigateBack()
		{
			// The selection is cleared before leaving so the shared model does not keep the id of
			// a product that is no longer shown.
			ApplicationModel.Instance.SelectedProductId = null;
			NavigationHelper.PopBack();
		}

		private void OnBuyClicked(object sender, RoutedEventArgs e)
		{
			string productId = this.productListing.ProductId;
			this.inAppPurchase.PurchaseProductAsync(productId);
		}

		private void OnCancelClicked(object sender, RoutedEventArgs e)
		{
			NavigateBack();
		}
	}
}
