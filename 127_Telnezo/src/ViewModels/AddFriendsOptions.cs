/*
 * Numbers add-friends choices from 1, so default value 0 matches none.
 */
namespace Telnezo.ViewModels
{
    public enum AddFriendsOptions
    {
        Facebook = 1,
        MyContacts = 2,
        Suggested = 3
    }
}
