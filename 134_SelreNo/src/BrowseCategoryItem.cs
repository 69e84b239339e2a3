/*
 * Holds the static category tables the browse screens bind to. BrowseCategoryItem pairs an icon
 * path and a label with NextLevelIndex. In the fuller level-1 list, NextLevelIndex equals the row
 * of the level-2 table that holds that category's sub-categories, and -1 marks entries with no
 * such row. BrowseList is a short fixed first screen that ends in a "more" entry.
 * BrowseCategoryList builds either the level-1 list or, given a row index, the plain-text
 * sub-category list for level 2, and as ObservableCollections both can be bound directly.
 */
using System.Collections.ObjectModel;

namespace SelreNo
{
	//------------------------
	// individual browse category item
	public class BrowseCategoryItem
	{
		public string Icon { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// Row index into the level-2 table in BrowseCategoryList, or a negative value when there
		/// is none. The values 0 through 9 line up with its ten rows in order, e.g. 2 for auto
		/// selects the row holding auto parts, repair, rental, car wash and dealers.
		/// </summary>
		public int NextLevelIndex { get; set; }

		//---------------------
		// constructor
		public BrowseCategoryItem(string strIcon, string strName, int nNextLevelIndex)
		{
			Icon = strIcon;
			Name = strName;
			NextLevelIndex = nNextLevelIndex;
		}
	}

	//------------------------
	// list of master browse categories
	public class BrowseList : ObservableCollection<BrowseCategoryItem>
	{
		//---------------------
		// constructor
		public BrowseList()
		{
			// new icons only here (since this is a small set)
			Add(new BrowseCategoryItem("/Images/Businesses/coffee.png", "coffee", -1));
			// Only restaurants, bars and auto carry row indices in this short list (0, 1, 2), and
			// they match the same categories in the level-1 list, so either entry point opens the
			// same sub-categories. The final "more" entry uses -100, outside both -1 and the 0 to
			// 9 row range.
			Add(new BrowseCategoryItem("/Images/Businesses/restaurants.png", "restaurants", 0));
			Add(new BrowseCategoryItem("/Images/Businesses/pizza.png", "pizza", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/theaters.png", "movie theaters", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/bar.png", "bars", 1));
			Add(new BrowseCategoryItem("/Images/Businesses/banks.png", "banks", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/hotels.png", "hotels", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/auto.png", "auto", 2));

			// add MORE selection at the end
			Add(new BrowseCategoryItem("/Images/Businesses/more.png", "more", -100));
		}
	}

	//------------------------
	// list of Browse categories per given Browse level (0 ... N) - secondary levels populated here too
	public class BrowseCategoryList : ObservableCollection<BrowseCategoryItem>
	{
		//---------------------
		// constructor
		public BrowseCategoryList( int nLevel, int nSubCategoryIndex = -1)
		{
			// Any level other than 1 or 2 leaves the collection empty, and nSubCategoryIndex is
			// read only for level 2.
			if (nLevel == 1)
				BuildLevel1Categories();
			else if (nLevel == 2)
				BuildLevel2Categories(nSubCategoryIndex);
		}

		//---------------------
		// build MORE-level list
		private void BuildLevel1Categories()
		{
			// The list has twenty-one entries, and the ten with a non-negative NextLevelIndex are
			// numbered 0 through 9 in order of appearance. That matches the order of the rows in
			// BuildLevel2Categories, so adding a row there means giving the matching entry here
			// the next index.
			Add(new BrowseCategoryItem("/Images/Businesses/restaurants.png", "restaurants", 0));
			Add(new BrowseCategoryItem("/Images/Businesses/pizza.png", "pizza", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/bar.png", "bars & clubs", 1));
			Add(new BrowseCategoryItem("/Images/Businesses/coffee.png", "coffee", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/theaters.png", "movie theaters", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/auto.png", "auto", 2));
			Add(new BrowseCategoryItem("/Images/Businesses/beauty.png", "beauty services", 3));
			Add(new BrowseCategoryItem("/Images/Businesses/grocery-stores.png", "grocery stores", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/hotels.png", "hotels", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/banks.png", "banks", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/taxi.png", "taxi", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/gas.png", "gas stations", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/community.png", "community orgs", 4));
			Add(new BrowseCategoryItem("/Images/Businesses/drugstores.png", "drug stores", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/discount.png", "discount stores", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/consumer-electronics.png", "consumer electronics", -1));
			Add(new BrowseCategoryItem("/Images/Businesses/shopping.png", "shopping", 5));
			Add(new BrowseCategoryItem("/Images/Businesses/health.png", "health", 6));
			Add(new BrowseCategoryItem("/Images/Businesses/business.png", "business services", 7));
			Add(new BrowseCategoryItem("/Images/Businesses/pets.png", "pets", 8));
			Add(new BrowseCategoryItem("/Images/Businesses/recreation.png", "recreation", 9));
		}

		//---------------------
		// build branded sub-category list
		private void BuildLevel2Categories(int nSubCategoryIndex)
		{
			// only included categories that have more than one sub-category
			string[][] arBrandedLevel2 =    {
													
				new string[] { "all restaurant categories",
					"american",
					"barbecue",
					"chinese",
					"fast food",
					"french",
					"greek",
					"indian",
					"italian",
					"japanese",
					"korean",
					"kosher",
					"latin american",
					"mediterranean",
					"mexican",
					"middle eastern",
					"pan asian",
					"pizza",
					"seafood",
					"spanish",
					"steak houses",
					"thai",
					"vegetarian",
					"vietnamese" },

				new string[] { "bars",
					"clubs",
					"comedy clubs",
					"karaoke",
					"lounges",
					"pubs",
					"sports bars" },

				new string[] { "auto parts & supplies",
					"auto repair & service",
					"car rental",
					"car wash",
					"dealers" },

				new string[] { "barbers",
					"beauty salons",
					"nail salons",
					"spas",
					"tanning salons" },

				new string[] { "all community organization categories",
					"charities",
					"churches",
					"dmv",
					"fire departments",
					"hospitals",
					"libraries",
					"police department",
					"post offices",
					"schools" },

				new string[] { "bicycle stores",
					"book stores",
					"consumer electronics stores",
					"department stores",
					"discount stores",
					"drug stores",
					"florists",
					"furniture stores",
					"gaming stores",
					"grocery stores",
					"hardware stores",
					"liquor stores",
					"malls",
					"office supply stores",
					"sporting goods",
					"toy stores",
					"video game stores",
					"video/dvd rental stores" },

				new string[] { "dentists",
					"health products",
					"health clubs",
					"hospitals",
					"massage therapists",
					"physicians & surgeons" },

				new string[] { "copy centers",
					"dry cleaners",
					"legal services",
					"locksmiths",
					"movers",
					"shipping services" },

				new string[] { "pet boarding & kennels",
					"pet grooming",
					"pet stores",
					"pet training",
					"veterinarians",
					"veterinary clinics & hospitals" },

				new string[] { "amusement parks",
					"bowling",
					"casinos",
					"golf",
					"recreation centers",
					"zoos" } };

			// nSubCategoryIndex must lie in 0 to 9; the constructor's default of -1, or any other
			// value, makes the array index throw IndexOutOfRangeException. Each item gets an empty
			// icon and -1, so no sub-category carries a row index of its own.
			foreach (string s in arBrandedLevel2[nSubCategoryIndex])
				Add(new BrowseCategoryItem("", s, -1));
		}
	}
}
