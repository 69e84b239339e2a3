/*
 * Normalizes and compares phone numbers for list matching. RemovePhoneNumberSoymol first reduces
 * input to digits, and both IsSameNumber overloads and RemoveSymbolFromList build on it. The
 * country code helpers recognize Chinese mobile numbers only by length and prefix: 15 with 00861,
 * 14 with +861, 13 with 861, or 11 starting with 1. GetExtendPhoneNumbers expands one such number
 * into its prefixed variants so a lookup can try each form. The suffix overload of IsSameNumber
 * instead matches only the last few digits, using the counts MDTM_BLACKLIST and MDTM_ALLOWLIST.
 * Every method is static, and none keeps state between calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Nokia.SpamFilter
{
    /// <summary>
    /// Phone number util
    /// </summary>
    public static class PhoneNumbersUtils
    {
        /// <summary>
        /// Black list min match len
        /// </summary>
        public const int MDTM_BLACKLIST = 7;
        /// <summary>
        /// Allow list min match len
        /// </summary>
        public const int MDTM_ALLOWLIST = 4;

        /// <summary>
        /// The match lengths by list: a user's block list, a message allow list.
        /// </summary>
        public enum CompareType
        {
            /// <summary>
            /// Each value equals its constant, so (int)CompareType.USER_MDTM gives 7 and SMS_MDTM
            /// gives 4, ready to pass as the mdtm argument of IsSameNumber.
            /// </summary>
            USER_MDTM = MDTM_BLACKLIST,
            SMS_MDTM = MDTM_ALLOWLIST
        }

        /// <summary>
        /// private number string
        /// </summary>
        private const string privateNumberString = "private";

        private const string unknownNumberString = "unknown";

        public const string BlockedByBlackList = "bl";
        public const string BlockedByAllowedList = "al";
        public const string BlockedByKeywords = "ky";

        /// <summary>
        /// Remove unnecessary symbol from phone number.   
        /// Only numeric digits preserved
        /// </summary>
        public static string RemovePhoneNumberSoymol(string szPhoneNumber)
        {
            // A null input throws here. char.IsNumber accepts any Unicode number character, not
            // only ASCII 0-9, so such characters are kept too. For example, "+86 138-0000" becomes
            // "861380000", and a string with no digits becomes empty.
            char[] chList = szPhoneNumber.ToCharArray();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < chList.Length; i++)
            {
                if (char.IsNumber(chList[i]))
                {
                    sb.Append(chList[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Remove symbol of phone number
        /// </summary>
        public static List<string> RemovePhoneNumbersSoymol(List<string> phoneNumbers)
        {
            // The output keeps the input's order and count, with one cleaned entry per number.
            List<string> listPhoneNumber = new List<string>();
            foreach (var number in phoneNumbers)
            {
                listPhoneNumber.Add(RemovePhoneNumberSoymol(number));
            }
            return listPhoneNumber;
        }

        /// <summary>
        /// Remove china country code from into number
        /// </summary>
        public static string RemoveMobileNumberCountryCode(string szMobileNumber)
        {
            string str = szMobileNumber;

            // Only the exact length of a prefix plus an 11-digit mobile number is changed. Any
            // other length, or a matching length with a different prefix, is returned as given.
            switch (szMobileNumber.Length)
            {
                case 15:
                    if (szMobileNumber.StartsWith("00861"))
                    {
                        // Cutting at Length - 1 keeps the trailing 1 of the prefix, which is the
                        // first digit of the mobile number. For example, "008613812345678" (15
                        // characters) becomes "13812345678".
                        str = szMobileNumber.Substring("00861".Length - 1);
                    }
                    break;
                case 14:
                    if (szMobileNumber.StartsWith("+861"))
                    {
                        // The same cut applies here: "+8613812345678" loses three characters and
                        // gives "13812345678".
                        str = szMobileNumber.Substring("+861".Length - 1);
                    }
                    break;
                case 13:
                    if (szMobileNumber.StartsWith("861"))
                    {
                        str = szMobileNumber.Substring("861".Length - 1);
                    }
                    break;
                default:
                    str = szMobileNumber;
                    break;
            }

            return str;
        }

        /// <summary>
        /// Judge if is mobile number, with or without extend code 00861, +861 or 861 (11 digits starting with 1)
        /// </summary>
        public static bool IsMobilePhoneNumber(string szMobileNumber)
        {
            bool bRval = false;

            // Only length and prefix are checked, not whether the rest are digits, so symbols
            // should be stripped first. For example, "+8613812345678" is accepted, but "+86 138
            // 1234 5678" (17 characters) is not.
            switch (szMobileNumber.Length)
            {
                case 15:
                    if (szMobileNumber.StartsWith("00861"))
                    {
                        bRval = true;
                    }
                    break;
                case 14:
                    if (szMobileNumber.StartsWith("+861"))
                    {
                        bRval = true;
                    }
                    break;
                case 13:
                    if (szMobileNumber.StartsWith("861"))
                    {
                        bRval = true;
                    }
                    break;
                case 11:
                    if (szMobileNumber.StartsWith("1"))
                    {
                        bRval = true;
                    }
                    break;
                default:
                    bRval = false;
                    break;
            }

            return bRval;
        }

        /// <summary>
        /// Remove all phone number's symbol in list
        /// </summary>
        public static IList<string> RemoveSymbolFromList(IList<string> oPhoneNumberList)
        {
            //if the oPhoneNumberList is empty
            if (null == oPhoneNumberList || oPhoneNumberList.Count == 0)
            {
                // Null or empty input gives null rather than an empty list, so callers must check
                // for null.
                return null;
            }

            IList<string> ListPhoneNumberAfterRemoveCountryCode = new List<string>();
            for (int i = 0; i < oPhoneNumberList.Count; i++)
            {
                ListPhoneNumberAfterRemoveCountryCode.Add(RemovePhoneNumberSoymol(oPhoneNumberList[i]));
            }

            return ListPhoneNumberAfterRemoveCountryCode;
        }

        /// <summary>
        /// Remove country code from list
        /// </summary>
        public static IList<string> RemoveCountryCodeFromList(IList<string> oPhoneNumberList)
        {
            //if the oPhoneNumberList is empty
            if (null == oPhoneNumberList || oPhoneNumberList.Count == 0)
            {
                // As in RemoveSymbolFromList, null or empty input yields null, not an empty list.
                return null;
            }

            IList<string> ListPhoneNumberAfterRemoveCountryCode = new List<string>();
            for (int i = 0; i < oPhoneNumberList.Count; i++)
            {
                // Entries that still contain spaces or dashes keep their prefixes, because their
                // lengths no longer match the cases in RemoveMobileNumberCountryCode.
                ListPhoneNumberAfterRemoveCountryCode.Add(RemoveMobileNumberCountryCode(oPhoneNumberList[i]));
            }

            return ListPhoneNumberAfterRemoveCountryCode;
        }


        /// <summary>
        /// Get extend phone numbers
        /// </summary>
        public static List<string> GetExtendPhoneNumbers(string szMobileNumber)
        {
            List<string> extenedNumberList = new List<string>();

            // A recognized mobile number yields three forms: with 00861, with 861, and the bare 11
            // digits. Anything else yields a one-element list holding the input. For example,
            // "13812345678" gives "008613812345678", "8613812345678" and "13812345678".
            switch (szMobileNumber.Length)
            {
                case 15:
                    if (szMobileNumber.StartsWith("00861"))
                    {
                        // Cutting at the full prefix length drops the mobile number's leading 1,
                        // which the added "861" then restores.
                        extenedNumberList.Add("861" + szMobileNumber.Substring("00861".Length));
                        extenedNumberList.Add(szMobileNumber.Substring("00861".Length - 1));
                        extenedNumberList.Add(szMobileNumber);
                    }
                    else
                    {
                        extenedNumberList.Add(szMobileNumber);
                    }
                    break;
                case 14:
                    if (szMobileNumber.StartsWith("+861"))
                    {
                        // The +861 form itself is not in the result; for this case only the 00861,
                        // bare and 861 forms are returned.
                        extenedNumberList.Add("00861" + szMobileNumber.Substring("+861".Length));
                        extenedNumberList.Add(szMobileNumber.Substring("+861".Length - 1));
                        extenedNumberList.Add("861" + szMobileNumber.Substring("+861".Length));

                    }
                    else
                    {
                        extenedNumberList.Add(szMobileNumber);
                    }
                    break;
                case 13:
                    if (szMobileNumber.StartsWith("861"))
                    {
                        extenedNumberList.Add("00861" + szMobileNumber.Substring("861".Length));
                        extenedNumberList.Add(szMobileNumber.Substring("861".Length - 1));
                        extenedNumberList.Add(szMobileNumber);
                    }
                    else
                    {
                        extenedNumberList.Add(szMobileNumber);
                    }
                    break;
                case 11:
                    if (szMobileNumber.StartsWith("1"))
                    {
                        extenedNumberList.Add("00861" + szMobileNumber);
                        extenedNumberList.Add("861" + szMobileNumber);
                        extenedNumberList.Add(szMobileNumber);
                    }
                    else
                    {
                        extenedNumberList.Add(szMobileNumber);
                    }
                    break;
                default:
                    extenedNumberList.Add(szMobileNumber);
                    break;
            }

            return extenedNumberList;
        }

        
        /// <summary>
        /// Compare phone number, only compare the last MDTM digits.
        /// </summary>
        public static bool IsSameNumber(int mdtm, string incomingNmuber, string localNumber)
        {
            // remove all symbols
            incomingNmuber = PhoneNumbersUtils.RemovePhoneNumberSoymol(incomingNmuber);
            localNumber = PhoneNumbersUtils.RemovePhoneNumberSoymol(localNumber);

            // A number shorter than mdtm is compared whole, so with mdtm 7, "12345" never matches
            // "9912345". Also with mdtm 7, "+86 138 1234 5678" and "13812345678" both end in
            // "2345678" and match. An mdtm of 0 reduces both sides to empty strings, so any pair
            // matches.
            string leftIncomingNumber = incomingNmuber.Length >= mdtm ?
                incomingNmuber.Substring(incomingNmuber.Length - mdtm) :
                incomingNmuber;

            string rightIncomingNumber = localNumber.Length >= mdtm ?
                localNumber.Substring(localNumber.Length - mdtm) :
                localNumber;

            return leftIncomingNumber.Equals(rightIncomingNumber, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// compare the whole number
        /// </summary>
        public static bool IsSameNumber(string incomingNmuber, string localNumber)
        {
            // Both sides lose their symbols first, so "138-1234-5678" equals "13812345678". A
            // country code on only one side still makes the numbers differ.
            return string.Equals(PhoneNumbersUtils.RemovePhoneNumberSoymol(incomingNmuber), PhoneNumbersUtils.RemovePhoneNumberSoymol(localNumber), System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Check if a number is private or not.
        /// A phone number is not private if there is any digit in it. 
        /// </summary>
        public static bool IsPrivateNumber(string number)
        {
            // Null, empty and whitespace-only values count as private.
            if (string.IsNullOrWhiteSpace(number))
            {
                return true;
            }
            // check if there is any digit in the string
            Regex reg = new Regex("[0-9]");
            // Any ASCII digit makes the number non-private, so "private" or "unknown" counts as
            // private while "abc1" does not. This check uses ASCII digits only, unlike the
            // char.IsNumber filter in RemovePhoneNumberSoymol.
            return !reg.IsMatch(number);
        }
    }
}
