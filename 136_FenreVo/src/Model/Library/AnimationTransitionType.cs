/*
 * Names transition styles such as flips, fade and push; None is value 6.
 */
namespace FenreVo.Model.Library
{
     public enum AnimationTransitionType : int
     {
         FlipLeft,
         FlipRight,
         Fade,
         MoveIn,
         Push,
         Reveal,
         None
     }

}
