/*
 * Keeps the title, cost, purchase date and renewal date of one subscription item in static fields
 * shared across the app, and mirrors them in PhoneApplicationService.Current.State. The static
 * constructor reads them back from that state, passing null as the fallback. setItem replaces the
 * values and then calls tombStone to write them back under the same four keys. Because the fields
 * are static, every page reading these properties sees whichever item was set last.
 */
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using Platform;
using Microsoft.Phone.Net.NetworkInformation;
using System.Device.Location;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using Platform;
using Microsoft.Phone.Net.NetworkInformation;
using System.Device.Location;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace BaseRadioControllers.Controller
{
    public class BaseSubscriptionInfoController
    {
        private const string TITLE_KEY = "Mirovia.Controller.BaseSubscriptionInfoController.Title";
        private const string COST_KEY = "Mirovia.Controller.BaseSubscriptionInfoController.Cost";
        private const string PURCHASE_DATE_KEY = "Mirovia.Controller.BaseSubscriptionInfoController.PurchaseDate";
        private const string RENEWAL_DATE_KEY = "Mirovia.Controller.BaseSubscriptionInfoController.RenewalDate";

        private static string mTitle;
        private static string mCost;
        private static string mPurchaseDate;
        private static string mRenewalDate;

        public static string Title
        {
            get { return mTitle; }
        }
        public static string Cost
        {
            get { return mCost; }
        }
        public static string PurchaseDate
        {
            get { return mPurchaseDate; }
        }
        public static string RenewalDate
        {
            get { return mRenewalDate; }
        }

        /// <summary>
        /// The runtime runs this once, before the first access to any member, so values saved
        /// before the app was deactivated are back in place when a page first reads a property.
        /// </summary>
        static BaseSubscriptionInfoController()
        {
            mTitle = Platform.Platform.TryGetValue<string>(PhoneApplicationService.Current.State, TITLE_KEY, null);
            mCost = Platform.Platform.TryGetValue<string>(PhoneApplicationService.Current.State, COST_KEY, null);
            mRenewalDate = Platform.Platform.TryGetValue<string>(PhoneApplicationService.Current.State, RENEWAL_DATE_KEY, null);
            mPurchaseDate = Platform.Platform.TryGetValue<string>(PhoneApplicationService.Current.State, PURCHASE_DATE_KEY, null);
        }

        /// <summary>
        /// Clears all four fields first, so a null item leaves every property null rather than
        /// keeping the previous item's values.
        /// </summary>
        public static void setItem(Mirovia.Radio.Pages.RadioMenuItem item)
        {
            mTitle = null;
            mCost = null;
            mPurchaseDate = null;
            mRenewalDate = null;

            // Only a non-null item reaches tombStone; a null item changes the fields but writes
            // nothing to the state dictionary.
            if (item != null)
            {
                mTitle = item.title;
                mCost = item.cost;
                mRenewalDate = item.renewaldate;
                mPurchaseDate = item.purchasedate;
                tombStone();
            }
        }

        /// <summary>
        /// Assigns by indexer, which adds a missing key or overwrites an existing one, and stores
        /// null values as they are.
        /// </summary>
        public static void tombStone()
        {
            PhoneApplicationService.Current.State[TITLE_KEY] = mTitle;
            PhoneApplicationService.Current.State[COST_KEY] = mCost;
            PhoneApplicationService.Current.State[RENEWAL_DATE_KEY] = mRenewalDate;
            PhoneApplicationService.Current.State[PURCHASE_DATE_KEY] = mPurchaseDate;
        }
    }
}
