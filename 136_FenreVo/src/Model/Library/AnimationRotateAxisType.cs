/*
 * Selects one rotation axis: X is 0, Y is 1 and Z is 2.
 */
namespace FenreVo.Model.Library
{
    public enum AnimationRotateAxisType : int
    {
        X,
        Y,
        Z
    }
}
