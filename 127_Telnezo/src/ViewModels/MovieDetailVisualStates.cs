/*
 * Lists the three movie detail pages: comments, likes and related.
 */
namespace Telnezo.ViewModels
{
    public enum MovieDetailVisualStates
    {
        CommentsPage,
        LikesPage,
        RelatedPage
    }
}
