/*
 * Builds result codes as (c << 16) | v, and error codes also set the sign bit, so every error code
 * is negative. This makes MK_S_OK 0, MK_S_COND 1 and MK_E_NOENT Int32.MinValue | 15.
 */
using System;

namespace MideLia
{
    public class Results
    {
        public static readonly bool MK_FALSE = false;
        public static readonly bool MK_TRUE = true;
        private static int MK_C_USPEC()
        {
            return 0;
        }

        private static int MK_S_USPEC(int c)
        {
            return MK_S(0, c);
        }

        private static int MK_E_USPEC(int c)
        {
            return MK_E(0, c);
        }

        private static int MK_S(int c, int s)
        {
            return MK_RDEF(c, s);
        }

        private static int MK_E(int c, int e)
        {
            return Int32.MinValue | MK_RDEF(c, e);
        }

        private static int MK_RDEF(int c, int v)
        {
            return (c << 16) | (v);
        }

        public static readonly int MK_S_OK = MK_S_USPEC(0);
        public static readonly int MK_S_COND = MK_S_USPEC(1);

        public static readonly int MK_E_FAIL = MK_E_USPEC(0);
        public static readonly int MK_E_NOENT = MK_E_USPEC(15);

        public static bool MK_OK(int result)
        {
            return MK_S_OK == result;
        }

        public static bool MK_PASS(int result)
        {
            return MK_S_OK <= result;
        }

        /// <summary>
        /// With MK_S_OK at 0, any negative value counts as failure, so MK_S_COND passes MK_PASS but
        /// fails MK_OK.
        /// </summary>
        public static bool MK_FAIL(int result)
        {
            return MK_S_OK > result;
        }
    }
}
