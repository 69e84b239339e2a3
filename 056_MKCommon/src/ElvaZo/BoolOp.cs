/*
 * Evaluates comparison operators given as text, such as "<=" or "[]", either between two strings
 * or between a long and a string. MK_CStr_ToBoolOp turns the operator text into one of the
 * MK_kBoolOp codes. MK_BoolOp_ToSFunc or MK_BoolOp_ToIFunc turns a code into a delegate, and
 * MK_BoolOp_SExec or MK_BoolOp_IExec runs it and reports MK_E_IARG for an unknown code. String
 * comparisons go through _MK_SExec, which compares as numbers when both operands convert via
 * __MK_CStrToNum and otherwise compares the text ordinally, ignoring case. The In operators split
 * the right operand at CR and LF and test each line for equality.
 */
#pragma warning disable 1591

using System;

namespace ElvaZo
{
    public class BoolOp
    {
        /// <summary>
        /// Codes 0 to 7 select the operators. The value -1 is what MK_CStr_ToBoolOp returns for
        /// unrecognised text, and every switch below sends it to its default branch.
        /// </summary>
        public const int MK_kBoolOpInvalid = -1;
        public const int MK_kBoolOpLess = 0;
        public const int MK_kBoolOpLessEq = 1;
        public const int MK_kBoolOpGreater = 2;
        public const int MK_kBoolOpGreaterEq = 3;
        public const int MK_kBoolOpEq = 4;
        public const int MK_kBoolOpNotEq = 5;
        public const int MK_kBoolOpIn = 6;
        public const int MK_kBoolOpNotIn = 7;


        /*
         * MK_CStr_ToBoolOp()
         * Converts a boolean expression string into a suitable operator
         */
        public int MK_CStr_ToBoolOp (string aStr) {
            // Starts as invalid, so any text not matched exactly below, such as "=" or " <" with a
            // leading space, yields MK_kBoolOpInvalid.
            int _MK_CStrToBoolOp_rv = MK_kBoolOpInvalid;
            MKType.MK_ASSERT (null != aStr);

            if (aStr.Length == 0) {
            }
            else if (aStr == "<") {
                _MK_CStrToBoolOp_rv = MK_kBoolOpLess;
            }
            else if (aStr == "<=") {
                _MK_CStrToBoolOp_rv = MK_kBoolOpLessEq;
            }
            else if (aStr == ">") {
                _MK_CStrToBoolOp_rv = MK_kBoolOpGreater;
            }
            else if (aStr == ">=") {
                _MK_CStrToBoolOp_rv = MK_kBoolOpGreaterEq;
            }
            else if (aStr == "==") {
                _MK_CStrToBoolOp_rv = MK_kBoolOpEq;
            }
            else if (aStr == "!=") {
                _MK_CStrToBoolOp_rv = MK_kBoolOpNotEq;
            }
            else if (aStr == "[]") {
                _MK_CStrToBoolOp_rv = MK_kBoolOpIn;
            }
            else if ((aStr == "![]") || (aStr == "][")) {
                // Two spellings map to NotIn, but MK_BoolOp_ToCStr gives back only "![]", so "]["
                // does not survive a round trip through both methods.
                _MK_CStrToBoolOp_rv = MK_kBoolOpNotIn;
            }

            return _MK_CStrToBoolOp_rv;
        }


        /*
         * Converts a boolean operator into it's C string literal
         */
        public static string MK_BoolOp_ToCStr (int aOp) {
            // Inverse of MK_CStr_ToBoolOp for the eight valid codes. Any other value,
            // MK_kBoolOpInvalid included, gives an empty string.
            switch (aOp) {
            case MK_kBoolOpLess: return "<";
            case MK_kBoolOpLessEq: return "<=";
            case MK_kBoolOpGreater: return ">";
            case MK_kBoolOpGreaterEq: return ">=";
            case MK_kBoolOpEq: return "==";
            case MK_kBoolOpNotEq: return "!=";
            case MK_kBoolOpIn: return "[]";
            case MK_kBoolOpNotIn: return "![]";
            default : return "";
            }
        }



        /*
         * Since we don't know what value the user wants to utilize, we store a function pointer for them
         */
        public MK_BoolOp_SFunc MK_BoolOp_ToSFunc (int aOp) {
            // The delegates bind the public MK_BoolOp_S methods, which try a numeric comparison
            // before a textual one. A code outside 0 to 7 gives null, which MK_BoolOp_SExec turns
            // into MK_E_IARG.
            switch (aOp) {
            case MK_kBoolOpLess: return new MK_BoolOp_SFunc(MK_BoolOp_SLess);
            case MK_kBoolOpLessEq: return new MK_BoolOp_SFunc(MK_BoolOp_SLessEq);
            case MK_kBoolOpGreater: return new MK_BoolOp_SFunc(MK_BoolOp_SGreater);
            case MK_kBoolOpGreaterEq: return new MK_BoolOp_SFunc(MK_BoolOp_SGreaterEq);
            case MK_kBoolOpEq: return new MK_BoolOp_SFunc(MK_BoolOp_SEq);
            case MK_kBoolOpNotEq: return new MK_BoolOp_SFunc(MK_BoolOp_SNotEq);
            case MK_kBoolOpIn: return new MK_BoolOp_SFunc(MK_BoolOp_SIn);
            case MK_kBoolOpNotIn: return new MK_BoolOp_SFunc(MK_BoolOp_SNotIn);
            default : return null;
            }
        }



        /*
         * Since we don't know what value the user wants to utilize, we store a function pointer for them
         */
        public MK_BoolOp_IFunc MK_BoolOp_ToIFunc (int aOp) {
            // The bound methods take the long as the left operand and parse only the string side.
            // Codes outside 0 to 7 give null.
            switch (aOp) {
            case MK_kBoolOpLess: return new MK_BoolOp_IFunc(MK_BoolOp_ILess);
            case MK_kBoolOpLessEq: return new MK_BoolOp_IFunc(MK_BoolOp_ILessEq);
            case MK_kBoolOpGreater: return new MK_BoolOp_IFunc(MK_BoolOp_IGreater);
            case MK_kBoolOpGreaterEq: return new MK_BoolOp_IFunc(MK_BoolOp_IGreaterEq);
            case MK_kBoolOpEq: return new MK_BoolOp_IFunc(MK_BoolOp_IEq);
            case MK_kBoolOpNotEq: return new MK_BoolOp_IFunc(MK_BoolOp_INotEq);
            case MK_kBoolOpIn: return new MK_BoolOp_IFunc(MK_BoolOp_IIn);
            case MK_kBoolOpNotIn: return new MK_BoolOp_IFunc(MK_BoolOp_INotIn);
            default : return null;
            }
        }



        /*
         * Perform comparison on operands as specified by operator op;
         * If unable to compare, aRes is set to MK_E_IARG
         */
        public bool MK_BoolOp_SExec (int aOp, string aStr1, string aStr2, out int aRes) {
            // A false return is ambiguous on its own, so callers must read aRes to tell an unmet
            // comparison (MK_S_OK) from an unknown operator (MK_E_IARG). For example,
            // MK_kBoolOpGreater with "10" and "9" is true with MK_S_OK because both sides parse as
            // numbers, even though "10" would sort before "9" as text.
            MK_BoolOp_SFunc _MK_BoolOp_SExec_fun = MK_BoolOp_ToSFunc (aOp);
            if (null != _MK_BoolOp_SExec_fun) {
                aRes = MKResult.MK_S_OK;
                return _MK_BoolOp_SExec_fun (aStr1, aStr2);
            }
            else {
                aRes = MKResult.MK_E_IARG;
                return false;
            }
        }



        /// <summary>
        /// Same contract as MK_BoolOp_SExec, with aVal on the left and aStr parsed on the right.
        /// For the six plain comparisons, a non-numeric aStr gives false while aRes is still
        /// MK_S_OK.
        /// </summary>
        public bool MK_BoolOp_IExec (int aOp, long aVal, string aStr, out int aRes) {
            MK_BoolOp_IFunc _MK_BoolOp_IExec_fun = MK_BoolOp_ToIFunc (aOp);
            if (null != _MK_BoolOp_IExec_fun) {
                aRes = MKResult.MK_S_OK;
                return _MK_BoolOp_IExec_fun (aVal, aStr);
            }
            else {
                aRes = MKResult.MK_E_IARG;
                return false;
            }
        }


        /*
         * If the MK_CStrToNum() cannot convert the given string, there will be a crash
         * To avoid this a more elngant proc was made
         */
        private bool __MK_CStrToNum (string aStr, out long aVal) {
            // Tries three readings in order and keeps the first that works: decimal, then
            // hexadecimal, then the words true, yes or on (1) or false, no or off (0), ignoring
            // case. Decimal wins when both number readings apply, so "10" is 10, while "ff" is
            // 255, "bed" is 3053 and "ON" is 1. When false is returned aVal is 0, because a parse
            // that throws never assigns it.
            bool _MK_CStrToNum_rv = true;
            aVal = 0;

            try
            {
                aVal = long.Parse(aStr);                
            }
            catch 
            {                
                _MK_CStrToNum_rv = false;
            }

            if (!_MK_CStrToNum_rv)
            {
                try
                {
                    aVal = Convert.ToInt64(aStr, 16);
                    _MK_CStrToNum_rv = true;
                }
                catch 
                {                }                                
            }

            if (!_MK_CStrToNum_rv)
            {
                // Assumes success and undoes it only if none of the six keywords matches.
                _MK_CStrToNum_rv = true;
                if (String.Compare(aStr, "true", StringComparison.OrdinalIgnoreCase) == 0 ||
                    String.Compare(aStr, "yes", StringComparison.OrdinalIgnoreCase) == 0 ||
                    String.Compare(aStr, "on", StringComparison.OrdinalIgnoreCase) == 0)
                    aVal = 1;
                else if (String.Compare(aStr, "false", StringComparison.OrdinalIgnoreCase) == 0 ||
                         String.Compare(aStr, "no", StringComparison.OrdinalIgnoreCase) == 0 ||
                         String.Compare(aStr, "off", StringComparison.OrdinalIgnoreCase) == 0)
                    aVal = 0;                
                else                
                    _MK_CStrToNum_rv = false;                
            }

            return _MK_CStrToNum_rv;
        }




        /*
         * String execution logic
         */
        private bool _MK_SExec (string aStr1, string aStr2, _MK_SCmp aSCmp, _MK_ICmp aICmp)
        {
            long _MK_SExec_val1Ptr=0;
            long _MK_SExec_val2Ptr=0;
            bool _MK_SExec_val1IsInt = true;
            bool _MK_SExec_val2IsInt = true;

            _MK_SExec_val1IsInt = __MK_CStrToNum(aStr1, out _MK_SExec_val1Ptr);
            // The second operand is parsed only when the first is numeric. val2IsInt keeps its
            // initial true when that parse is skipped, which does no harm because val1IsInt is
            // then false.
            if (_MK_SExec_val1IsInt)
            {
                _MK_SExec_val2IsInt = __MK_CStrToNum(aStr2, out _MK_SExec_val2Ptr);
            }

            if (_MK_SExec_val1IsInt && _MK_SExec_val2IsInt)
            {
                return aICmp(_MK_SExec_val1Ptr, _MK_SExec_val2Ptr);
            }
            // Reached when either side is not a number. For example, "10" against "zz" compares as
            // text, and '1' sorts before 'z'.
            return aSCmp(aStr1, aStr2);
        }

        /*
         * Integer execution logic
         */
        private bool _MK_IExec (long aVal, string aStr, _MK_ICmp aICmp)
        {
            long _MK_IExec_valPtr = 0;
            bool _MK_IExec_valIsInt = true;

            // A non-numeric string makes every operator passed here return false, NotEq included.
            // For example, MK_BoolOp_INotEq(5, "zz") is false.
            _MK_IExec_valIsInt = __MK_CStrToNum(aStr, out _MK_IExec_valPtr);

            // perform comparison (if this is possible)
            return _MK_IExec_valIsInt ? aICmp(aVal, _MK_IExec_valPtr) : (false);
        }

        /// <summary>
        /// Text comparers used by _MK_SExec. They are ordinal and case-insensitive, so "ABC" equals
        /// "abc" and "Z" sorts after "a".
        /// </summary>
        private bool _MK_BoolOp_SLess (string aStr1, string aStr2) {
            return (string.Compare(aStr1, aStr2, StringComparison.OrdinalIgnoreCase) < 0);
        }
        private bool _MK_BoolOp_SLessEq (string aStr1, string aStr2) {
            return (string.Compare(aStr1, aStr2, StringComparison.OrdinalIgnoreCase) <= 0);
        }
        private bool _MK_BoolOp_SGreater (string aStr1, string aStr2) {
            return (string.Compare(aStr1, aStr2, StringComparison.OrdinalIgnoreCase) > 0);
        }
        private bool _MK_BoolOp_SGreaterEq (string aStr1, string aStr2) {
            return (string.Compare(aStr1, aStr2, StringComparison.OrdinalIgnoreCase) >= 0);
        }
        private bool _MK_BoolOp_SEq (string aStr1, string aStr2) {
            return (string.Compare(aStr1, aStr2, StringComparison.OrdinalIgnoreCase) == 0);
        }
        private bool _MK_BoolOp_SNotEq (string aStr1, string aStr2){
            return !(string.Compare(aStr1, aStr2, StringComparison.OrdinalIgnoreCase) == 0);
        }
        /// <summary>
        /// Numeric comparers used by _MK_SExec and _MK_IExec once both operands are longs.
        /// </summary>
        public bool _MK_BoolOp_ILess (long aVal1, long aVal2) {
            return (aVal1 < aVal2);
        }
        private bool _MK_BoolOp_ILessEq (long aVal1, long aVal2) {
            return (aVal1 <= aVal2);
        }
        private bool _MK_BoolOp_IGreater (long aVal1, long aVal2) {
            return (aVal1 > aVal2);
        }
        private bool _MK_BoolOp_IGreaterEq (long aVal1, long aVal2) {
            return (aVal1 >= aVal2);
        }
        private bool _MK_BoolOp_IEq (long aVal1, long aVal2) {
            return (aVal1 == aVal2);
        }
        private bool _MK_BoolOp_INotEq (long aVal1, long aVal2) {
            return !(aVal1 == aVal2);
        }

        /// <summary>
        /// IFunc and SFunc are the operator shapes handed out to callers. _MK_ICmp and _MK_SCmp are
        /// the inner comparers that the public wrappers pass to _MK_SExec and _MK_IExec.
        /// </summary>
        public delegate bool MK_BoolOp_IFunc(long aVal, string aStr);
        public delegate bool MK_BoolOp_SFunc(string aStr1, string aStr2);
        public delegate bool _MK_ICmp(long aVal1, long aVal2);
        public delegate bool _MK_SCmp(string aStr1, string aStr2);

        /// <summary>
        /// Each public string operator asserts that both operands are non-null and pairs its text
        /// comparer with the matching numeric one.
        /// </summary>
        public bool MK_BoolOp_SLess (string aStr1, string aStr2) {
            MKType.MK_ASSERT (!(null == aStr1) && !(null == aStr2));
            return _MK_SExec (aStr1, aStr2, _MK_BoolOp_SLess, _MK_BoolOp_ILess);
        }
        public bool MK_BoolOp_SLessEq (string aStr1, string aStr2) {
            MKType.MK_ASSERT (!(null == aStr1) && !(null == aStr2));
            return _MK_SExec (aStr1, aStr2, _MK_BoolOp_SLessEq, _MK_BoolOp_ILessEq);
        }
        public bool MK_BoolOp_SGreater (string aStr1, string aStr2) {
            MKType.MK_ASSERT (!(null == aStr1) && !(null == aStr2));
            return _MK_SExec (aStr1, aStr2, _MK_BoolOp_SGreater, _MK_BoolOp_IGreater);
        }
        public bool MK_BoolOp_SGreaterEq (string aStr1, string aStr2) {
            MKType.MK_ASSERT (!(null == aStr1) && !(null == aStr2));
            return _MK_SExec (aStr1, aStr2, _MK_BoolOp_SGreaterEq, _MK_BoolOp_IGreaterEq);
        }
        public bool MK_BoolOp_SEq (string aStr1, string aStr2) {
            MKType.MK_ASSERT (!(null == aStr1) && !(null == aStr2));
            return _MK_SExec (aStr1, aStr2, _MK_BoolOp_SEq, _MK_BoolOp_IEq);
        }
        public bool MK_BoolOp_SNotEq (string aStr1, string aStr2) {
            MKType.MK_ASSERT (!(null == aStr1) && !(null == aStr2));
            return _MK_SExec (aStr1, aStr2, _MK_BoolOp_SNotEq, _MK_BoolOp_INotEq);
        }
        /// <summary>
        /// Treats aSet as lines separated by CR, LF or CR LF, and returns true at the first line
        /// equal to aVal under the number-or-text rules of _MK_SExec. For example, "10" is in the
        /// set A CR LF 7 because "A" reads as hex 10.
        /// </summary>
        public bool MK_BoolOp_SIn (string aVal, string aSet) {
            // iEnd marks where the current entry begins, and iStart runs ahead to the separator
            // that ends it.
            int _MK_BoolOp_SIn_iStart = 0;
            int _MK_BoolOp_SIn_iEnd = 0;
            // Holds the result of the latest comparison. At least one entry is always compared, so
            // after the loop this is true only if some entry matched.
            bool _MK_BoolOp_SIn_rv = true;

            MKType.MK_ASSERT (!(null == aVal) && !(null == aSet));

            // iterate over all entries in set
            do {
                // retrieve next entry
                try {
                    char[] _MK_BoolOp_SIn_char = new char[] { (char)13, (char)10 };

                    // Finds the next CR or LF at or after iStart, or -1 when the rest of the set
                    // has none.
                    _MK_BoolOp_SIn_iStart = aSet.IndexOfAny(_MK_BoolOp_SIn_char, _MK_BoolOp_SIn_iStart, aSet.Length - _MK_BoolOp_SIn_iStart);
                }
                catch {
                    return false;
                }


                if (aSet.Length > _MK_BoolOp_SIn_iStart)
                {
                    // With no separator left, the last entry runs to the end of the string.
                    if (0 > _MK_BoolOp_SIn_iStart)                    
                        _MK_BoolOp_SIn_iStart = aSet.Length;

                    string _MK_BoolOp_SIn_entry;
                    try {
                        // The entry is the text between iEnd and the separator. Two separators in
                        // a row, such as LF LF, produce an empty entry that is compared too.
                        _MK_BoolOp_SIn_entry = aSet.Substring(_MK_BoolOp_SIn_iEnd, _MK_BoolOp_SIn_iStart - _MK_BoolOp_SIn_iEnd);
                    }
                    catch {
                        return false;
                    }

                    // perform comparison (if this is possible)
                    if ((_MK_BoolOp_SIn_rv = _MK_SExec (aVal, _MK_BoolOp_SIn_entry, _MK_BoolOp_SEq, _MK_BoolOp_IEq))) {
                        break;
                    }
                }
                else
                {
                    Log.MK_LOGWARN("BoolOp set entry too large for comparison (%u > %u)", _MK_BoolOp_SIn_iStart, aSet.Length - 1);
                }


                // jump to next entry, but only if it exists
                if (aSet.Length <= _MK_BoolOp_SIn_iStart) {
                    // Reached after the last entry, whose iStart was set to the string length.
                    break;
                }

                // skip the '\r' and/or '\n' separator
                if ((char)13 == aSet[_MK_BoolOp_SIn_iStart]) {
                    _MK_BoolOp_SIn_iStart++;
                }

                // After a CR, the next character is read only if it lies within the set string.
                if (aSet.Length > _MK_BoolOp_SIn_iStart && (char)10 == aSet[_MK_BoolOp_SIn_iStart]) {
                    _MK_BoolOp_SIn_iStart++;
                }

                // The next entry begins just past the separator. A trailing separator leaves iEnd
                // at the string length, so the loop ends without an empty final entry. Tracing b
                // in the set a CR LF b: entry a fails, iStart moves from 1 past CR and LF to 3,
                // and entry b matches.
                _MK_BoolOp_SIn_iEnd = _MK_BoolOp_SIn_iStart;
            } while (aSet.Length > _MK_BoolOp_SIn_iEnd);

            return _MK_BoolOp_SIn_rv;
        }

        /// <summary>
        /// Plain negation of MK_BoolOp_SIn, so every false it returns, its early error returns
        /// included, reads here as not in the set.
        /// </summary>
        public bool MK_BoolOp_SNotIn (string aVal, string aSet) {
            return !MK_BoolOp_SIn (aVal, aSet);
        }
        /// <summary>
        /// Each integer operator asserts a non-null string and leaves the parsing and the
        /// non-numeric rule to _MK_IExec.
        /// </summary>
        public bool MK_BoolOp_ILess (long aVal, string aStr) {
            MKType.MK_ASSERT (!(null == aStr));
            return _MK_IExec (aVal, aStr, _MK_BoolOp_ILess);
        }
        public bool MK_BoolOp_ILessEq (long aVal, string aStr) {
            MKType.MK_ASSERT (!(null == aStr));
            return _MK_IExec (aVal, aStr, _MK_BoolOp_ILessEq);
        }
        public bool MK_BoolOp_IGreater (long aVal, string aStr) {
            MKType.MK_ASSERT (!(null == aStr));
            return _MK_IExec (aVal, aStr, _MK_BoolOp_IGreater);
        }
        public bool MK_BoolOp_IGreaterEq (long aVal, string aStr) {
            MKType.MK_ASSERT (!(null == aStr));
            return _MK_IExec (aVal, aStr, _MK_BoolOp_IGreaterEq);
        }
        public bool MK_BoolOp_IEq (long aVal, string aStr) {
            MKType.MK_ASSERT (!(null == aStr));
            return _MK_IExec (aVal, aStr, _MK_BoolOp_IEq);
        }
        public bool MK_BoolOp_INotEq (long aVal, string aStr) {
            MKType.MK_ASSERT (!(null == aStr));
            return _MK_IExec (aVal, aStr, _MK_BoolOp_INotEq);
        }




        /// <summary>
        /// Walks the set line by line exactly as MK_BoolOp_SIn does, but parses each entry and
        /// compares it with aVal as a number. Entries that are not numbers never match, so 255 is
        /// in the set 10 LF ff because "ff" reads as hex 255.
        /// </summary>
        public bool MK_BoolOp_IIn (long aVal, string aSet)
        {
            int _MK_BoolOp_IIn_iStart = 0;
            int _MK_BoolOp_IIn_iEnd = 0;
            bool _MK_BoolOp_IIn_rv = true;

            MKType.MK_ASSERT (0 != aVal && !(null == aSet));

            // iterate over all entries in set
            do {
                // retrieve next entry
                try {
                    char[] _MK_BoolOp_IIn_char = new char[] { (char)13, (char)10 };
                    _MK_BoolOp_IIn_iStart = aSet.IndexOfAny(_MK_BoolOp_IIn_char, _MK_BoolOp_IIn_iStart, aSet.Length - _MK_BoolOp_IIn_iStart);
                }
                catch {
                    return false;
                }


                if (aSet.Length > _MK_BoolOp_IIn_iStart)
                {
                    if (0 > _MK_BoolOp_IIn_iStart)
                        _MK_BoolOp_IIn_iStart = aSet.Length;

                    string _MK_BoolOp_IIn_entry;
                    try {
                        _MK_BoolOp_IIn_entry = aSet.Substring(_MK_BoolOp_IIn_iEnd, _MK_BoolOp_IIn_iStart - _MK_BoolOp_IIn_iEnd);
                    }
                    catch {
                        return false;
                    }

                    // perform comparison (if this is possible)
                    if ((_MK_BoolOp_IIn_rv = _MK_IExec (aVal, _MK_BoolOp_IIn_entry, _MK_BoolOp_IEq))) {
                        break;
                    }
                }
                else
                {
                    Log.MK_LOGWARN("BoolOp set entry too large for comparison (%u > %u)", _MK_BoolOp_IIn_iStart, aSet.Length - 1);
                }


                // jump to next entry, but only if it exists
                if (aSet.Length <= _MK_BoolOp_IIn_iStart) {
                    break;
                }

                // skip the '\r' and/or '\n' separator
                if ((char)13 == aSet[_MK_BoolOp_IIn_iStart]) {
                    _MK_BoolOp_IIn_iStart++;
                }

                // After a CR, the next character is read only if it lies within the set string.
                if (aSet.Length > _MK_BoolOp_IIn_iStart && (char)10 == aSet[_MK_BoolOp_IIn_iStart]) {
                    _MK_BoolOp_IIn_iStart++;
                }

                _MK_BoolOp_IIn_iEnd = _MK_BoolOp_IIn_iStart;
            } while (aSet.Length > _MK_BoolOp_IIn_iEnd);

            return _MK_BoolOp_IIn_rv;
        }

        /// <summary>
        /// Negation of MK_BoolOp_IIn, so a set with no numeric entries counts as not containing any
        /// value.
        /// </summary>
        public bool MK_BoolOp_INotIn (long aVal, string aSet) {
            return !MK_BoolOp_IIn (aVal, aSet);
        }
    }
}
