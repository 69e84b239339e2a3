/*
 * Lists store products to buy. Navigating here clears the list, shows a progress bar and reads the
 * product listings on a new thread. It then returns to the UI thread to build one item per
 * product, or shows an error and goes back when there are none. Each item carries its product id
 * so a tap can either call the purchase service directly or open the product page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Presenters.CommonActions;
using Drive.Services.Interfaces;
using Microsoft.Phone.Controls;
using Windows.ApplicationModel.Store;

namespace Drive.Pages
{
	public partial class InAppPurchasePage : PhoneApplicationPage
	{
		private IInAppPurchaseService inAppPurchase;

		public InAppPurchasePage()
		{
			this.InitializeComponent();
			this.inAppPurchase = ApplicationContext.Services.InAppPurchaser;
		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);
			this.PopulateList();
		}

		private void PopulateList()
		{
			this.ContentPanel.Children.Clear();
			this.FetchingBar.Visibility = Visibility.Visible;
			// The listings are read off the UI thread so the page stays responsive while the
			// progress bar shows.
			new Thread(new ThreadStart(this.DoPopulateList)).Start();
		}

		private void DoPopulateList()
		{
			IEnumerable<ProductListing> productListings = this.inAppPurchase.ProductListings;

			// Controls can only be changed on the dispatcher thread, so all UI work after the read
			// is queued back there.
			this.Dispatcher.BeginInvoke(() =>
			{
				this.FetchingBar.Visibility = Visibility.Collapsed;
				this.ContentPanel.Children.Clear();

				bool hasItems = productListings.Count() > 0;
				if (hasItems)
				{
					foreach (ProductListing productListing in productListings)
					{
						ListItem listItem = new ListItem();
						listItem.Title = productListing.Name;
						listItem.SubTitle = this.GetSubTitle(productListing);
						listItem.Style = this.InAppPurchaseListItemStyle;
						listItem.ImageSource = new BitmapImage(productListing.ImageUri);
						// The product id is kept in the item's resource dictionary, and
						// OnListItemClicked reads it back under the same "ProductId" key.
						listItem.Resources.Add("ProductId", productListing.ProductId);
						listItem.Click += this.OnListItemClicked;
						this.ContentPanel.Children.Add(listItem);
					}
				}
				else
				{
					this.ShowGenericErrorDialog();
				}
			});
		}

		private void ShowGenericErrorDialog()
		{
			System.Windows.MessageBox.Show(StringResources.WP_Drive_SomethingWrong);
			NavigationHelper.PopBack();
		}

		private string GetSubTitle(ProductListing productListing)
		{
			// The subtitle has two lines: the description, then the installed status for bought
			// products or the price for others.
			bool hasBeenBought = this.inAppPurchase.HasBeenBought(productListing.ProductId);
			return
				productListing.Description + "\n" +
				(hasBeenBought ? StringResources.WP_Drive_Upgrade_Status_Installed : productListing.FormattedPrice);
		}

		private void OnListItemClicked(object sender, RoutedEventArgs e)
		{
			ListItem sentBy = sender as ListItem;
			// The cast assumes every sender is a ListItem built in DoPopulateList.
			string targetProductId = (string)(sentBy.Resources["ProductId"]);

			if (this.inAppPurchase.HasBeenBought(targetProductId))
			{
				this.inAppPurchase.PurchaseProductAsync(targetProductId);
			}
			else
			{
				OpenInAppPurchasingAction.OpenInAppPurchaseProductPage(targetProductId);
			}
		}
	}
}
