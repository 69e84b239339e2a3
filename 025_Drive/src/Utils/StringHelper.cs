using System.Linq;

namespace Drive.Utils
{
    public static class StringHelper
    {
        /// <summary>
        /// Here we concatenate a bunch of strings with given separator but we do it smart:
        /// 1) We filter out EMPTY and NULL and WHITESPACE-ONLY strings
        /// 2) We filter out DUPLICATED strings
        /// </summary>
        /// <param name="separator">Will be inserted to the result string between the "clean" parts of strings</param>
        /// <param name="strings">All strings which must be concatenated</param>
        public static string CleanConcatenate(string separator, params string[] strings)
        {
            // Distinct runs before the blank filter, so order of first appearance is kept; all
            // blank input gives an empty string.
            var result = strings
                .Distinct()
                .Where(str => !string.IsNullOrWhiteSpace(str));
            return string.Join(separator, result);
        }
    }
}
