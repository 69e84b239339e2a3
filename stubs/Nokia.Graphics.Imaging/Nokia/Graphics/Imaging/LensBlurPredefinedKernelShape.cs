// Replaces the Nokia Imaging SDK's LensBlurPredefinedKernelShape (not served): the shape of a lens blur's kernel.
namespace Nokia.Graphics.Imaging
{
    public enum LensBlurPredefinedKernelShape
    {
        Hexagon
    }
}
