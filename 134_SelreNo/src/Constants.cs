/*
 * Declares the contract a page must meet to host a popup: show, hide, react to location changes,
 * start a search, and report or open its view. It also declares enums naming the popup views and
 * the app lifecycle states.
 */
using System.Device.Location;
using System.Windows;

namespace SelreNo
{
    public interface IPopupParentPage
    {
        void ShowPage();
        void HidePage( bool bShowAppBar = false );
        void UserChangedLocation(bool bUpdateDisplayOnly);
        void SearchGo(string strSearchTerm, string strSearchCategory = "");
        enumViewState getPopupViewState();
        void OpenView();
    }

    public enum enumViewState
    {
        defaultView = 0,
        locationView = 1,
        searchTermView = 2,
        mipPopupView = 3,
    };

    public enum AppOpenState
    {
        None,
        Launching,
        Activated,
        Deactivated,
        Closing
    }
}
