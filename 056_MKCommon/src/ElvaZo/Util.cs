/*
 * Small numeric helpers: a 64-bit absolute value returned unsigned, and minimum and maximum of two
 * uints.
 */
namespace ElvaZo
{
    public class Util
    {
    /*-----------------------------------------------------------------------++/
    / Functions...                                                            */
    public static ulong MK_Abs_S64(long n)
    {
        // In an unchecked context, long.MinValue negates to itself, and the cast to ulong then
        // yields 2^63, its true magnitude.
        if (n < 0) { n = -1 * n; }
        return (ulong)n;
    }

    public static uint MK_Min_U32(uint aVal1, uint aVal2) { if (aVal1 > aVal2) { return aVal2; } return aVal1; }

    public static uint MK_Max_U32(uint aVal1, uint aVal2) { if (aVal1 < aVal2) { return aVal2; } return aVal1; }
    }
}
