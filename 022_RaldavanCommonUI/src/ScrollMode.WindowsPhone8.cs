/*
 * Selects the axis a virtualizing panel scrolls along; Horizontal is zero.
 */
namespace Raldavan.Common.UI
{
    public enum ScrollMode
    {
        Horizontal = 0,
        Vertical = 1,
    }
}
