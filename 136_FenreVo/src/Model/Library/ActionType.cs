/*
 * Enumerates action kinds; None is last, value 6, since members number from zero.
 */
namespace FenreVo.Model.Library
{
    public enum ActionType : int
    {
        Select,
        Deselect,
        Unselect,
        Show,
        Hide,
        Transition,
        None
    }
}
