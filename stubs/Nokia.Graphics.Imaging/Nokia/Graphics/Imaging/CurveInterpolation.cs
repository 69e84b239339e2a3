// Replaces the Nokia Imaging SDK's CurveInterpolation (not served): how a curve runs between its points.
namespace Nokia.Graphics.Imaging
{
    public enum CurveInterpolation
    {
        Linear,
        Spline,
        NaturalCubicSpline
    }
}
