/*
 * Lists the four profile sections; Movies is zero and the default.
 */
namespace Telnezo.ViewModels
{
    public enum ProfileSection
    {
        Movies,
        MyLikes,
        Following,
        Followers
    }
}
