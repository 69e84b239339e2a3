/*
 * Lists the seven visual states of the add-friends screen; ShowOptions is zero and the default.
 */
namespace Telnezo.ViewModels
{
    public enum AddFriendsVisualStates
    {
        ShowOptions,
        ShowSuggestedFriends,
        ShowContactFriends,
        ShowFacebookFriends,
        ShowInviteContacts,
        ShowInviteFacebooks,
        ShowBrowser
    }
}
