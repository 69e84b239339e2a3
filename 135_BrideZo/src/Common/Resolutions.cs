/*
 * Declares three named resolution values, WVGA, WXGA and HD720p, numbered 0 to 2.
 */
using Microsoft.Phone;
using BrideZo.Common;

namespace BrideZo.Common
{
    public enum Resolutions
    {
        WVGA,
        WXGA,
        HD720p
    };
}
