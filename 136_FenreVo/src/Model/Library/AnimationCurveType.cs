/*
 * Names animation easing curves; Linear is 3 and None is 4, counting from zero.
 */
namespace FenreVo.Model.Library
{
    public enum AnimationCurveType : int
    {
        EaseInOut,
        EaseIn,
        EaseOut,
        Linear,
        None
    }


}
