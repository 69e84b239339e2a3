using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using telneLia.Model;
using System.Net;
using System.Windows;
using System.Xml.Linq;
using Newtonsoft.Json;
using System.Globalization;
using lanmeVo;
using telneLia.Resources;

namespace telneLia.ViewModel
{
	/// <summary>
	/// Holds the side menu: language rows in the local database, the parsed menu and the flat list
	/// of links built from it.
	/// </summary>
	public class MobileNavigationViewModel : INotifyPropertyChanged
	{
		MobileNavigationDataContext mnDB;
		public bool launchInBrowserAdded = false;
		public MobNavFullMenu mobileNavParsed;
		public ObservableCollection<MobNavDisplayMenuItem> mobileNavList;

		#region APP settings Collection
		/// <summary>
		/// A collection of the mobile navigation JSON items
		/// </summary>
		private ObservableCollection<MobNavJSONItem> _allMNItems;
		public ObservableCollection<MobNavJSONItem> AllMNItems
		{
			get
			{
				return _allMNItems;
			}
			set
			{
				_allMNItems = value;
				NotifyPropertyChanged("AllMNItems");
			}
		}
		#endregion constructor
		#region Constructor to create database
		public MobileNavigationViewModel(string mnDBConnectionString)
		{
			// Create database if it does not exist
			using (MobileNavigationDataContext db = new MobileNavigationDataContext(mnDBConnectionString))
			{

				// Defaults are seeded only when the database is first created, so an existing
				// database keeps whatever menus were last cached.
				if (db.DatabaseExists() == false)
				{
					db.CreateDatabase();// create the db if it does not exist
					// Default English menu. Its "pivots" group has no href, so only its two
					// children become links.
					db.MobNavJSONItems.InsertOnSubmit(new MobNavJSONItem() { JsonString = "{\"menu\":{\"menuGroup\":[{\"id\":\"lanmeVo\",\"value\":\"Billing & payments\",\"href\":\"/lanmevo/#/passthrough/BillPayment/\",\"menuItem\":[]},{\"id\":\"lanmeVo\",\"value\":\"Usage\",\"href\":\"/lanmevo/#/passthrough/Usage/\",\"menuItem\":[]},{\"id\":\"lanmeVo\",\"value\":\"My plan & services\",\"href\":\"/lanmevo/#/passthrough/Features\",\"menuItem\":[]},{\"id\":\"lanmeVo\",\"value\":\"Profile & account settings\",\"href\":\"/lanmevo/#/passthrough/Profile\",\"menuItem\":[]},{\"id\":\"support\",\"value\":\"Help & support\",\"href\":\"http://www.carrier.example/esupport/\",\"menuItem\":[]},{\"id\":\"shop\",\"value\":\"Shop VALDARIX\",\"href\":\"/shopmobile/globalnav/shopatt.html\",\"menuItem\":[]},{\"id\":\"pivots\",\"menuItem\":[{\"id\":\"findAStore\",\"value\":\"Store locations & appointments\",\"href\":\"/shopmobile/find-a-store/find-a-store-results.html\"},{\"id\":\"contactUs\",\"value\":\"Contact us\",\"href\":\"http://www.carrier.example/econtactus/\"}]}]}}", LanguageType = "en" });
					db.MobNavJSONItems.InsertOnSubmit(new MobNavJSONItem() { JsonString = "{\"menu\":{\"menuGroup\":[{\"id\":\"lanmeVo\",\"value\":\"Facturación y pagos\",\"href\":\"/lanmevo#/passthrough/BillPayment/\",\"menuItem\":[]},{\"id\":\"lanmeVo\",\"value\":\"Uso\",\"href\":\"/lanmevo/#/passthrough/Usage/\",\"menuItem\":[]},{\"id\":\"lanmeVo\",\"value\":\"Mi plan y servicios\",\"href\":\"/lanmevo/#/passthrough/Features\",\"menuItem\":[]},{\"id\":\"lanmeVo\",\"value\":\"Configuración de perfil y cuenta\",\"href\":\"/lanmevo/#/passthrough/Profile\",\"menuItem\":[]},{\"id\":\"support\",\"value\":\"Ayuda y soporte\",\"href\":\"http://www.carrier.example/esupport/\",\"menuItem\":[]},{\"id\":\"shop\",\"value\":\"Tienda de VALDARIX\",\"href\":\"/shopmobile/globalnav/shopatt.html\",\"menuItem\":[]},{\"id\":\"pivots\",\"menuItem\":[{\"id\":\"findAStore\",\"value\":\"Ubicaciones de tiendas y citas\",\"href\":\"/content/ixnotia/shopmobile/en/find-a-store\"},{\"id\":\"contactUs\",\"value\":\"Contáctanos\",\"href\":\"http://www.carrier.example/econtactus/ \"}]}]}}", LanguageType = "es" });
					db.SubmitChanges();// save the default menus
				}
			}
			// A second, long-lived context is opened because the one above is disposed when its
			// using block ends; all later queries and updates go through mnDB.
			mnDB = new MobileNavigationDataContext(mnDBConnectionString);
			LoadCollectionsFromDatabase();

		}

		// Save changes to the database
		public void SaveChangesToDB()
		{
			mnDB.SubmitChanges();
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		// Used to notify the page that a data property in the view model has changed
		private void NotifyPropertyChanged(string propertyName)
		{
			if (null != PropertyChanged)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
		#region data loading from db
		//load all collections from the Database
		public void LoadCollectionsFromDatabase()
		{
			LoadAllMNItems();
		}
		#endregion

		#region LINQ to SQL queries

		// Query database and load the collections.
		public void LoadAllMNItems()
		{
			var purchaseis = from mni in mnDB.MobNavJSONItems select mni;
			AllMNItems = new ObservableCollection<MobNavJSONItem>(purchaseis);
		}

		/// <summary>
		/// Find mobile navigation items by ID.
		/// </summary>
		public ObservableCollection<MobNavJSONItem> FindMNIByID(int mnId)
		{
			var mnis = from mni in mnDB.MobNavJSONItems
						  where mni.MobNavId.Equals(mnId)
						  select mni;

			return new ObservableCollection<MobNavJSONItem>(mnis);
		}

		public ObservableCollection<MobNavJSONItem> FindMNByLng(string languageStr)
		{
			// With one row per language, [0] in the callers is that row. If there are more, the
			// one whose JSON sorts first wins.
			var mnIllist = from mnis in mnDB.MobNavJSONItems
							where mnis.LanguageType == languageStr
							orderby mnis.JsonString
							select mnis;


			return new ObservableCollection<MobNavJSONItem>(mnIllist);
		}

		#endregion
		#region write to db
		//
		// Add a Mobile Navigation JSON string to the database and collections.
		// 
		public void AddMNI(MobNavJSONItem newMNI)
		{
			// Add the nav item to the data context.
			mnDB.MobNavJSONItems.InsertOnSubmit(newMNI);
			mnDB.SubmitChanges();
			LoadAllMNItems();
			lanmeVo.lanmeVoDebug.WriteLine("MobileNavigationViewModel -> AddMNI : add nav item " + newMNI.MobNavId + " with: ");
			lanmeVo.lanmeVoDebug.WriteLine("MobileNavigationViewModel -> AddMNI : JsonString = " + newMNI.JsonString);
			lanmeVo.lanmeVoDebug.WriteLine("MobileNavigationViewModel -> AddMNI : LanguageType = " + newMNI.LanguageType);
		}

		//
		// Remove a Mobile Navigation JSON string from the database and collections.
		// 
		public void DeleteMNI(MobNavJSONItem mniForDelete)
		{
			AllMNItems.Remove(mniForDelete);
			mnDB.MobNavJSONItems.DeleteOnSubmit(mniForDelete);
			mnDB.SubmitChanges();

			LoadAllMNItems();
			lanmeVo.lanmeVoDebug.WriteLine("MobileNavigationViewModel -> DeleteMNI : delete nav item " + mniForDelete.MobNavId);
		}

		public void DeleteAllMNI()
		{
			AllMNItems.Clear();
			// The rows are loaded into a list first so DeleteAllOnSubmit gets a fixed set.
			var NetGuiditemForDelete = mnDB.MobNavJSONItems.Select(mni => mni).ToList();
			mnDB.MobNavJSONItems.DeleteAllOnSubmit(NetGuiditemForDelete);
			mnDB.SubmitChanges();
			LoadAllMNItems();
			lanmeVo.lanmeVoDebug.WriteLine("MobileNavigationViewModel -> DeleteAllMNI : delete all nav items " + " there are " + AllMNItems.Count + " records left in the local db");
		}

		public void UpdateMNI(MobNavJSONItem mniToUpdate)
		{
			// Only rows with the same MobNavId are changed; if none match, nothing is written.
			var queryResult = from mni in mnDB.MobNavJSONItems
							  where mni.MobNavId == mniToUpdate.MobNavId
							  select mni;


			// Execute the query and make changes to each nav item.
			foreach (MobNavJSONItem theMNI in queryResult)
			{
				theMNI.JsonString = mniToUpdate.JsonString;
				theMNI.LanguageType = mniToUpdate.LanguageType;

				lanmeVo.lanmeVoDebug.WriteLine("MobileNavigationViewModel -> UpdateMNI : update item " + theMNI.MobNavId+ " with: ");
				lanmeVo.lanmeVoDebug.WriteLine("MobileNavigationViewModel -> UpdateMNI : JsonString = " + theMNI.JsonString);
				lanmeVo.lanmeVoDebug.WriteLine("MobileNavigationViewModel -> UpdateMNI : LanguageType = " + theMNI.LanguageType);

			}
			try
			{
				mnDB.SubmitChanges();
			}
			catch (Exception err)
			{
				Console.WriteLine(err);
			}
			LoadAllMNItems();
		}

		//
		/// <summary>
		/// Gets the current JSON from the database and then kicks off the async call to try and get a new one
		/// </summary>
		public void startJSONCall()
		{
			// The cached menu is parsed and listed first, so links exist before the download
			// finishes. The UI is not rebuilt here.
			mobileNavParsed = cleanAndDeserilizeJSONSTr(getCachedJSON());

			// pull down the mNav list into a more UI friendly format
			CreateMobileNavList(false);

			// If the request cannot be started, the list built from the cache stays in use.
			try
			{
				WebClient mobileNavWC = new WebClient();
					
				mobileNavWC.DownloadStringCompleted += new DownloadStringCompletedEventHandler(mobileNavWC_DownloadStringCompleted);
					
				// This "es" prefix test (for example "es-MX") appears here, in the completion
				// handler and in getCachedJSON, and all three must agree. Every other culture uses
				// English.
				if (CultureInfo.CurrentCulture.Name.StartsWith("es", StringComparison.OrdinalIgnoreCase) == true)
				{
					mobileNavWC.DownloadStringAsync(new Uri(string.Format("{0}/shopmobile/es/globalnav/index.json?callback=IXNOTIAMobileMenuShunt.menuBuilder", lanmeVo.webServiceURL.MOBNAV_PREFIX)));
				}
				else
				{
					string aaa = string.Format("{0}/shopmobile/globalnav/index.json?callback=IXNOTIAMobileMenuShunt.menuBuilder", lanmeVo.webServiceURL.MOBNAV_PREFIX);
					lanmeVoDebug.WriteLine("MobileNavigation -> MobileNavPrefixURL: {0}", aaa);
					mobileNavWC.DownloadStringAsync(new Uri(aaa));
				}
			}
			catch (Exception)
			{

			}
		}

		void mobileNavWC_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			// Stays the cached JSON unless the download succeeded and passed isMobNavJsonOK.
			string curJSON = getCachedJSON(); // by defualt get the cached JSON

			if (e.Error == null && isMobNavJsonOK(e.Result))
			{
				curJSON = e.Result;

				if (CultureInfo.CurrentCulture.Name.StartsWith("es", StringComparison.OrdinalIgnoreCase) == true)
				{
					// This needs a row for the language; the constructor seeds one for "es" and
					// one for "en".
					MobNavJSONItem theNavItem = FindMNByLng("es")[0];
					theNavItem.JsonString = (curJSON);
					UpdateMNI(theNavItem);
				}
				else
				{
					MobNavJSONItem theNavItem = FindMNByLng("en")[0];
					theNavItem.JsonString = (curJSON);
					UpdateMNI(theNavItem);
				}
			}


			// either this new string wont parse and we need to get the cached version or its good and we just update the cache
			try
			{
				// try to convert our new string (or the cached string if either the above do not work)
				mobileNavParsed = cleanAndDeserilizeJSONSTr(curJSON);

				// pull down the mNav list into a more UI friendly format
				CreateMobileNavList(true);
			}
			catch (Exception err)
			{
				lanmeVoDebug.WriteLine("MobileNavigation -> mobileNavWC_DownloadStringCompleted : Mobile Navigation JSON parser error : {0}", err.ToString());
			}
		}


		// this will destory any menu encodings or other data related to the CMS data
		// this needs to be monitored for any other things added to the JSON
		private MobNavFullMenu cleanAndDeserilizeJSONSTr(string mNavJSONStr)
		{
				// Strips the JSONP callback wrapper ("menuBuilder({" ... "});") and unescapes
				// "&amp;" so Json.NET can parse it. Every occurrence is replaced, not just the
				// outer one.
				mNavJSONStr = mNavJSONStr.Replace("menuBuilder({", "{");
				mNavJSONStr = mNavJSONStr.Replace("});", "}");
				mNavJSONStr = mNavJSONStr.Replace("&amp;", "&");

				try
				{
					return JsonConvert.DeserializeObject<MobNavFullMenu>(mNavJSONStr);
				}
				catch (Exception err)
				{
					lanmeVoDebug.WriteLine("MobileNavigation -> cleanAndDeserilizeJSONSTr : Mobile Navigation JSON parser error : {0}", err.ToString());
					return null;
				}
			
		}

		private bool isMobNavJsonOK(string mNavJSON)
		{
			// Same cleanup as cleanAndDeserilizeJSONSTr; both must change together or a menu could
			// pass the check and then fail to parse.
			mNavJSON = mNavJSON.Replace("menuBuilder({", "{");
			mNavJSON = mNavJSON.Replace("});", "}");
			mNavJSON = mNavJSON.Replace("&amp;", "&");

			try
			{
				MobNavFullMenu aaa = JsonConvert.DeserializeObject<MobNavFullMenu>(mNavJSON);

				// A menu with no groups counts as invalid, so it never replaces the cache. A
				// missing menu or group list throws, and the catch returns false.
				if (aaa.menu.menuGroup.Count > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception err)
			{
				lanmeVoDebug.WriteLine("MobileNavigation -> isMobNavJsonOK : Mobile Navigation JSON parser error : \n {0}", err.ToString());
				return false;
			}

		}

		private string getCachedJSON()
		{

			if (CultureInfo.CurrentCulture.Name.StartsWith("es", StringComparison.OrdinalIgnoreCase) == true)
			{
				return FindMNByLng("es")[0].JsonString;
			}

			return FindMNByLng("en")[0].JsonString;
		}

		// this will collaps the list of links down to a list of top level links and the PC/other links.
		// if shouldRebuildList we force a rebuild of the UI Nav list
		private void CreateMobileNavList(bool shouldRebuildList)
		{
			// A new collection replaces the old one on every call.
			mobileNavList = new ObservableCollection<MobNavDisplayMenuItem>();
			foreach (MobNavMenuGroupItem tempMGI in mobileNavParsed.menu.menuGroup)
			{
				// Groups without an href, such as "pivots", add no top-level link, only their
				// children. The default English menu gives six top-level links and two child
				// links, eight entries.
				if (tempMGI.href != null)
				{
					MobNavDisplayMenuItem itemToAdd = new MobNavDisplayMenuItem();
					itemToAdd.id = tempMGI.id;
					itemToAdd.value = tempMGI.value;
					itemToAdd.href = tempMGI.href;
					itemToAdd.child = false;
					mobileNavList.Add(itemToAdd);
				}
					
				// menuItem must not be null; the default menus use empty arrays.
				foreach (MobNavMenuItem tempMI in tempMGI.menuItem)
				{
					MobNavDisplayMenuItem itemToAdd = new MobNavDisplayMenuItem();
					itemToAdd.id = tempMI.id;
					itemToAdd.value = tempMI.value;
					itemToAdd.href = tempMI.href;
					itemToAdd.child = true;
					mobileNavList.Add(itemToAdd);
				}
			}
			// Keep the browser entry as the last item when it was already shown.
			if (launchInBrowserAdded == true)
			{
				mobileNavList.Add(launchBrowserItem());
			}
			// Only the download path passes true, because the UI list already exists by then.
			if (shouldRebuildList==true)
			{
				((App)Application.Current).theMainPage.rightNav.buildUIListOfLinks();
			}
		}

		private static MobNavDisplayMenuItem launchBrowserItem()
		{
			MobNavDisplayMenuItem itemToAdd = new MobNavDisplayMenuItem();
			itemToAdd.id = "launchInBrowser";
			itemToAdd.value = AppResources.Launch_in_browser;
			// href holds the marker "launchInBrowser" rather than a link.
			itemToAdd.href = "launchInBrowser";
			itemToAdd.child = false;
			return itemToAdd;
		}

		public void addLaunchBrowserBtn()
		{
			// The flag keeps the entry from being added twice.
			if (launchInBrowserAdded==false)
			{
				mobileNavList.Add(launchBrowserItem());
				launchInBrowserAdded = true;
				((App)Application.Current).theMainPage.rightNav.buildUIListOfLinks();
			}
		}

		public void removeLaunchBrowserBtn()
		{
			if (launchInBrowserAdded == true)
			{
				// Relies on the browser entry still being the last item, as addLaunchBrowserBtn
				// appends it.
				mobileNavList.RemoveAt(mobileNavList.Count - 1);
				launchInBrowserAdded = false;
				((App)Application.Current).theMainPage.rightNav.buildUIListOfLinks();
			}
		}



		#endregion

	}
}
