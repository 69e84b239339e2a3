/*
 * Result codes are 32-bit ints that pack a category into the upper 16 bits and a code value into
 * the lower 16, with the top bit set for errors. The builders MK_S and MK_E build these values,
 * and the named codes are static readonly fields computed through them when the type is
 * initialised. MK_OK, MK_PASS and MK_FAIL compare a result with MK_S_OK by value. When
 * MKType.MK_S32C returns its argument, success codes are non-negative and every error is negative.
 * The two lookup methods decode the category from a code and map exact values back to a name and a
 * description.
 */
using System;
using HResult = System.Int32;

namespace ElvaZo
{
    public class MKResult
    {
        //Categories
        //  If a feature is too small, or not defined by one of the real categories, then it uses USPEC
        public const int MK_C_USPEC = 0x0000; //Unspecified
        /// <summary>
        /// A category must fit in 12 bits, because _MK_CATEGORY masks with 0xFFF when it decodes.
        /// </summary>
        public const int MK_C_FILE = 0x0004; //File

        public static int MK_C(int C)          { return _MK_C(C);                       }
        public static int MK_S(int C, int S)   { return _MK_S(C, S);                    }
        public static int MK_E(int C, int E)   { return _MK_E(C, E);                    }

        public static int MK_S_USPEC(int aCode) { return MK_S(MK_C_USPEC, aCode); }
        public static int MK_E_USPEC(int aCode) { return MK_E(MK_C_USPEC, aCode); }
        static int MK_S_FILE(int aCode) { return MK_S(MK_C_FILE, aCode); }
        static int MK_E_FILE(int aCode) { return MK_E(MK_C_FILE, aCode); }

        /// <summary>
        /// Only exact MK_S_OK counts here, so MK_S_COND passes MK_PASS but fails MK_OK.
        /// </summary>
        public static bool MK_OK(int aRes) { return (MKResult.MK_S_OK == aRes); }
        /// <summary>
        /// The ordering puts each success code above or equal to MK_S_OK and each error code below
        /// it, because an error code carries the sign bit.
        /// </summary>
        public static bool MK_PASS(int aRes) { return (MKResult.MK_S_OK <= aRes); } /*"Success or better" */
        public static bool MK_FAIL(int aRes) { return (MKResult.MK_S_OK > aRes); } /*"Warning or worse" */

        static int _MK_C(int aCat) { return aCat; }
        /// <summary>
        /// sizeof(HResult) is 4, so the category is shifted left by 16 and ORed with aVal. aVal is
        /// not masked, so it must stay within 16 bits to keep it out of the category bits.
        /// </summary>
        static int _MK_RDEF(int aCat, int aVal) { return (aCat) << (sizeof(HResult) * 8 / 2) | (aVal); }
        static int _MK_S(int aCat, int aVal) { return MKType.MK_S32C(0) | _MK_RDEF(aCat, aVal); }
        /// <summary>
        /// The value from MKType.MK_S32C(1) is shifted left by 31, the sign-bit position of a
        /// 32-bit int, which is what makes error codes sort below successes.
        /// </summary>
        static int _MK_E(int aCat, int aVal) { return MKType.MK_S32C(1) << ((sizeof(HResult) * 8) - 1) | _MK_RDEF(aCat, aVal); }

        /// <summary>
        /// An arithmetic shift right by 16 sign-extends, and _MK_CODE then keeps 12 bits, which
        /// strips the error bit. For example, 0x80040001 shifts to 0xFFFF8004 and masks to 0x004,
        /// MK_C_FILE, so a success and an error in the same category decode alike.
        /// </summary>
        public static int _MK_CATEGORY(int R) { return _MK_CODE((R) >> (sizeof(HResult) * 8 / 2)); } /* R must be HResult!!! */
        static int _MK_CODE(int R) { return (R) & 0xFFF; }

        /// <summary>
        /// Returns the category description and writes its constant name to aName. For an unknown
        /// category it returns null and leaves aName unchanged.
        /// </summary>
        public static string MK_GetCategoryDesc(int aRes, ref string aName)
        {
            switch (_MK_CATEGORY(aRes))
            {
                case MK_C_USPEC: { aName = "MK_C_USPEC"; return "Unspecified/Generic"; }
                case MK_C_FILE: { aName = "MK_C_FILE"; return "File"; }
                default: return null;
            }
        }

        /// <summary>
        /// Finds the category case first, then tests exact codes within it with if chains, because
        /// readonly fields are not constants and cannot be case labels. An unmatched code returns
        /// null with aName untouched.
        /// </summary>
        public static string MK_GetResultDesc(int aRes, ref string aName)
        {
            switch (_MK_CATEGORY(aRes))
            {
                case MK_C_USPEC:
                    {
                        // The same number can appear on both sides, such as 16 for MK_S_NACT and
                        // MK_E_SNTX, but the error bit keeps the two codes distinct.
                        if (aRes == MK_S_OK) { aName = "MK_S_OK"; return "Success"; }
                        if (aRes == MK_S_COND) { aName = "MK_S_COND"; return "Success, with a condition"; }
                        if (aRes == MK_S_ASYNC) { aName = "MK_S_ASYNC"; return "Success, with async completion"; }
                        if (aRes == MK_S_PART) { aName = "MK_S_PART"; return "Success, with partial completion"; }
                        if (aRes == MK_S_CLIP) { aName = "MK_S_CLIP"; return "Success, but clipped to valid range"; }
                        if (aRes == MK_S_TRUNC) { aName = "MK_S_TRUNC"; return "Success, but truncated to fit"; }
                        if (aRes == MK_S_NACT) { aName = "MK_S_NACT"; return "Success, but currently inactive"; }
                        if (aRes == MK_S_DEPR) { aName = "MK_S_DEPR"; return "Success, but deprecated"; }
                        if (aRes == MK_E_FAIL) { aName = "MK_E_FAIL"; return "Unspecified failure"; }
                        if (aRes == MK_E_CRIT) { aName = "MK_E_CRIT"; return "Unspecified critical/abortive failure"; }
                        if (aRes == MK_E_PCOND) { aName = "MK_E_PCOND"; return "Assertion/precondition failed"; }
                        if (aRes == MK_E_NPOS) { aName = "MK_E_NPOS"; return "Error which should be impossible"; }
                        if (aRes == MK_E_PTR) { aName = "MK_E_PTR"; return "Invalid pointer value"; }
                        if (aRes == MK_E_NINIT) { aName = "MK_E_NINIT"; return "Encountered uninitialized value"; }
                        if (aRes == MK_E_IARG) { aName = "MK_E_IARG"; return "Invalid argument"; }
                        if (aRes == MK_E_NRNG) { aName = "MK_E_NRNG"; return "Index/value not in valid range"; }
                        if (aRes == MK_E_NSUP) { aName = "MK_E_NSUP"; return "Unsupported argument value"; }
                        if (aRes == MK_E_NOENT) { aName = "MK_E_NOENT"; return "No matching entry available"; }
                        if (aRes == MK_E_SNTX) { aName = "MK_E_SNTX"; return "Syntax error in data"; }
                        if (aRes == MK_E_OFLOW) { aName = "MK_E_OFLOW"; return "Value too large for data type"; }
                        if (aRes == MK_E_UFLOW) { aName = "MK_E_UFLOW"; return "Value too small for data type"; }
                        if (aRes == MK_E_NOSPC) { aName = "MK_E_NOSPC"; return "Not enough space available"; }
                        if (aRes == MK_E_NODATA) { aName = "MK_E_NODATA"; return "Not enough data available"; }
                        if (aRes == MK_E_END) { aName = "MK_E_END"; return "End reached (EOF, EOS or similar)"; }
                        if (aRes == MK_E_NIMPL) { aName = "MK_E_NIMPL"; return "Action not implemented"; }
                        if (aRes == MK_E_NACT) { aName = "MK_E_NACT"; return "Action valid but disabled"; }
                        if (aRes == MK_E_NSTAT) { aName = "MK_E_NSTAT"; return "Action valid but not in current state"; }
                        if (aRes == MK_E_NPERM) { aName = "MK_E_NPERM"; return "Action not permitted"; }
                        if (aRes == MK_E_BUSY) { aName = "MK_E_BUSY"; return "Resource busy"; }
                        if (aRes == MK_E_AGAIN) { aName = "MK_E_AGAIN"; return "Resource temporarily unavailable"; }
                        if (aRes == MK_E_INPROG) { aName = "MK_E_INPROG"; return "Operation now in progress"; }
                        if (aRes == MK_E_ALREADY) { aName = "MK_E_ALREADY"; return "Operation already in progress"; }
                        if (aRes == MK_E_TMOUT) { aName = "MK_E_TMOUT"; return "Operation timed out"; }
                        if (aRes == MK_E_INTR) { aName = "MK_E_INTR"; return "Operation was interrupted"; }
                        if (aRes == MK_E_CNCL) { aName = "MK_E_CNCL"; return "Operation was canceled"; }
                        if (aRes == MK_E_DLOCK) { aName = "MK_E_DLOCK"; return "Operation would have deadlocked"; }
                        if (aRes == MK_E_NOMEM) { aName = "MK_E_NOMEM"; return "Memory allocation error"; }
                        if (aRes == MK_E_CLOCK) { aName = "MK_E_CLOCK"; return "Couldn't determine wall clock time"; }
                        break;
                    }
                case MK_C_FILE:
                    {
                        if (aRes == MK_E_FILE_FAIL) { aName = "MK_E_FILE_FAIL"; return "Unspecified failure"; }
                        if (aRes == MK_E_FILE_CRIT) { aName = "MK_E_FILE_CRIT"; return "Unspecified critical/abortive failure"; }
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// Values are grouped by range: successes use 0-3, 8-9 and 16-17, and errors are grouped by
        /// the ranges 0-1, 8-21, 32-35, 48-49, 64-69 and 240 and up.
        /// </summary>
        public static readonly int MK_S_OK       = MK_S_USPEC(0);
        public static readonly int MK_S_COND     = MK_S_USPEC(1);
        public static readonly int MK_S_ASYNC    = MK_S_USPEC(2);
        public static readonly int MK_S_PART     = MK_S_USPEC(3);
        public static readonly int MK_S_CLIP     = MK_S_USPEC(8);
        public static readonly int MK_S_TRUNC    = MK_S_USPEC(9);
        public static readonly int MK_S_NACT     = MK_S_USPEC(16);
        public static readonly int MK_S_DEPR     = MK_S_USPEC(17);
        public static readonly int MK_E_FAIL     = MK_E_USPEC(0);
        public static readonly int MK_E_CRIT     = MK_E_USPEC(1);
        public static readonly int MK_E_PCOND    = MK_E_USPEC(8);
        public static readonly int MK_E_NPOS     = MK_E_USPEC(9);
        public static readonly int MK_E_PTR      = MK_E_USPEC(10);
        public static readonly int MK_E_NINIT    = MK_E_USPEC(11);
        public static readonly int MK_E_IARG     = MK_E_USPEC(12);
        public static readonly int MK_E_NRNG     = MK_E_USPEC(13);
        public static readonly int MK_E_NSUP     = MK_E_USPEC(14);
        public static readonly int MK_E_NOENT    = MK_E_USPEC(15);
        public static readonly int MK_E_SNTX     = MK_E_USPEC(16);
        public static readonly int MK_E_OFLOW    = MK_E_USPEC(17);
        public static readonly int MK_E_UFLOW    = MK_E_USPEC(18);
        public static readonly int MK_E_NOSPC    = MK_E_USPEC(19);
        public static readonly int MK_E_NODATA   = MK_E_USPEC(20);
        public static readonly int MK_E_END      = MK_E_USPEC(21);
        public static readonly int MK_E_NIMPL    = MK_E_USPEC(32);
        public static readonly int MK_E_NACT     = MK_E_USPEC(33);
        public static readonly int MK_E_NSTAT    = MK_E_USPEC(34);
        public static readonly int MK_E_NPERM    = MK_E_USPEC(35);
        public static readonly int MK_E_BUSY     = MK_E_USPEC(48);
        public static readonly int MK_E_AGAIN    = MK_E_USPEC(49);
        public static readonly int MK_E_INPROG   = MK_E_USPEC(64);
        public static readonly int MK_E_ALREADY  = MK_E_USPEC(65);
        public static readonly int MK_E_TMOUT    = MK_E_USPEC(66);
        public static readonly int MK_E_INTR     = MK_E_USPEC(67);
        public static readonly int MK_E_CNCL     = MK_E_USPEC(68);
        public static readonly int MK_E_DLOCK    = MK_E_USPEC(69);
        public static readonly int MK_E_NOMEM    = MK_E_USPEC(240);
        public static readonly int MK_E_CLOCK    = MK_E_USPEC(248);
        /// <summary>
        /// File errors are built with MK_C_FILE (4) in the category bits, so 0 and 1 here do not
        /// clash with MK_E_FAIL and MK_E_CRIT.
        /// </summary>
        public static readonly int MK_E_FILE_FAIL= MK_E_FILE(0);
        public static readonly int MK_E_FILE_CRIT= MK_E_FILE(1);

        public static readonly bool MK_FALSE     = false;
        public static readonly bool MK_TRUE      = true;
    }
}
