/*
 * Builds the pivot's six menu controllers and stores each one at a fixed index in an array. Slots
 * 1 to 3 are web menus whose URLs come from root ids in the properties store, and slot 4 is a
 * personal menu that takes its URL straight from a property. Slots 0 and 5 reuse the favorites and
 * recently played controllers held by the application singleton. Once the array is full, one
 * folder item is added to the personal menu, after that menu has been activated.
 */
using System.Windows;
using Platform;
using Mirovia.Controller.Menu;
using Mirovia.Radio;
using Mirovia.Radio.Pages;

namespace BaseRadioControllers.Controller
{
    public class IXNOTIAPivotController : PivotController
    {
        public IXNOTIAPivotController() : base()
        {
            // The array length sets the slot count. Each index from 0 to 5 is filled exactly once
            // below, so adding a menu means resizing this array and choosing a free index.
            mMenuControllers = new RadioMenuController[6];

            string genreURL = RadioMenuController.generateWebURL(PropertiesManager.GetProperty("mirovia_root_id_genre") as string);
            string localURL = RadioMenuController.generateWebURL(PropertiesManager.GetProperty("mirovia_root_id_local") as string);
            string talkURL = RadioMenuController.generateWebURL(PropertiesManager.GetProperty("mirovia_root_id_newstalksports") as string);
            // Unlike the three URLs above, this one does not go through generateWebURL; the
            // property value is used as it stands.
            string miroviaURL = (PropertiesManager.GetProperty("personal_url") as string);

            //GENRE MENU
            mMenuControllers[1] = new RadioMenuController(PropertiesManager.GetProperty("genre_title") as string, genreURL, false);

            // NEWS-TALK-SPORTS
            mMenuControllers[2] = new RadioMenuController(PropertiesManager.GetProperty("news_title") as string, talkURL, false);

            //LOCAL MENU
            mMenuControllers[3] = new RadioMenuController(PropertiesManager.GetProperty("local_title") as string, localURL, false);

            //MIROVIA MENU
            mMenuControllers[4] = new RadioMenuController(PropertiesManager.GetProperty("personal_title") as string, miroviaURL, true);

            //FAVORITES MENU
            mMenuControllers[0] = BaseRadioApplication.getInstance().getFavorites_Controller_Impl();

            // Add Recently Played Item to the menu too
            mMenuControllers[5] = BaseRadioApplication.getInstance().getRecentlyPlayed_Controller_Impl();

            // The added entry is a folder whose uri opens the personal radio player page with
            // OpenMenu=true, and whose action requests the personal radio intro.
            RadioMenuItem personalItem = new RadioMenuItem();
            personalItem.title = "miroVia";
            personalItem.folder = true;
            personalItem.uri = "/BaseRadioControllers;component/Pages/MiroviaPersonalRadioPlayer.xaml?OpenMenu=true";
            personalItem.icon = "/Images/mirovia.tile.100.png";
            personalItem.formattype = "http/personal";
            personalItem.action = BaseRadioApplication.MiroviaAction.GO_LISTEN_TO_PERSONAL_RADIO_INTRO;
            // The controller in slot 4 is activated before the item is added to it, and the true
            // flag is handed to Add unchanged.
            mMenuControllers[4].Activate();
            mMenuControllers[4].Add(personalItem, true);
        }
    }
}
