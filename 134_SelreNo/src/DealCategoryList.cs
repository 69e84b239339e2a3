/*
 * Builds the fixed list of twelve deal categories, with "all" first, as an ObservableCollection of
 * DealCategoryItem so it can be bound directly; each item is built from its label alone.
 */
using System.Collections.ObjectModel;

namespace SelreNo
{
	//-------------------------------------
	// list of categories (coffee, auto, etc) for one deal item
	public class DealCategoryList : ObservableCollection<DealCategoryItem>
	{
		//-------------------------
		// constructor
		public DealCategoryList()
		{
			Add(new DealCategoryItem("all"));
			Add(new DealCategoryItem("auto"));
			Add(new DealCategoryItem("dining"));
			Add(new DealCategoryItem("entertainment"));
			Add(new DealCategoryItem("medical"));
			Add(new DealCategoryItem("health & beauty"));
			Add(new DealCategoryItem("shopping"));
			Add(new DealCategoryItem("home"));
			Add(new DealCategoryItem("pets"));
			Add(new DealCategoryItem("professional"));
			Add(new DealCategoryItem("travel & leisure"));
			Add(new DealCategoryItem("services"));
		}
	}
}
