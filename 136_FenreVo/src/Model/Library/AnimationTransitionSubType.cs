/*
 * Gives the side a transition enters from, with None as value 4.
 */
namespace FenreVo.Model.Library
{
    public enum AnimationTransitionSubType : int
    {
       FromRight,
       FromLeft,
       FromTop,
       FromBottom,
       None
    }
}
