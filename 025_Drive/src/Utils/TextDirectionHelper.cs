/*
 * Classifies text direction with regular expressions over the Arabic and Hebrew Unicode blocks.
 * The Is checks must match the whole string, while the Has checks need only one run somewhere, and
 * IsMixed requires both Has checks. Null, empty or whitespace-only text gives false for every
 * check.
 */
using System.Text.RegularExpressions;

namespace Drive.Utils
{
    public class TextDirectionHelper
    {
        /// <summary>
        /// Non-word characters and digits are allowed, so punctuation and numbers do not stop text
        /// from counting as right-to-left; "שלום 123" matches.
        /// </summary>
        private const string IS_RIGHT_TO_LEFT = @"^[\p{IsArabic}|\p{IsHebrew}|\W|\d]*$";
        private const string IS_LEFT_TO_RIGHT = @"^[^\p{IsArabic}|\p{IsHebrew}]*$";

        private const string HAS_RIGHT_TO_LEFT = @"[\p{IsArabic}|\p{IsHebrew}]+";
        /// <summary>
        /// A match needs a character outside the Arabic and Hebrew blocks that is also neither a
        /// digit nor a non-word character, so digits and punctuation alone never count as
        /// left-to-right.
        /// </summary>
        private const string HAS_LEFT_TO_RIGHT = @"[^\p{IsArabic}|\p{IsHebrew}|\W|\d]+";

        public static bool IsRightToLeft(string text)
        {
            return IsMatch(text, IS_RIGHT_TO_LEFT);
        }

        public static bool IsLeftToRight(string text)
        {
            return IsMatch(text, IS_LEFT_TO_RIGHT);
        }

        public static bool IsMixed(string text)
        {
            return HasRightToLeft(text) && HasLeftToRight(text);
        }

        public static bool HasRightToLeft(string text)
        {
            return IsMatch(text, HAS_RIGHT_TO_LEFT);
        }

        public static bool HasLeftToRight(string text)
        {
            return IsMatch(text, HAS_LEFT_TO_RIGHT);
        }

        private static bool IsMatch(string text, string pattern)
        {
            bool result;

            if (string.IsNullOrWhiteSpace(text))
            {
                result = false;
            }
            else
            {
                result = Regex.IsMatch(text, pattern);
            }

            return result;
        }
    }
}
