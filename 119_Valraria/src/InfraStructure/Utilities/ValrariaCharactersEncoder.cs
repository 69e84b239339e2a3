namespace Valraria.InfraStructure.Utilities
{
    using System.Collections.Generic;

    /// <summary>
    /// This class contains the character encoding rules used by the Valraria api.
    /// </summary>
    public class ValrariaCharactersEncoder
    {
        /// <summary>
        /// These five characters are always emitted percent-encoded.
        /// </summary>
        private static Dictionary<char, string> encodingDictionary = new Dictionary<char, string>()
        {
            { '!', "%21" }, { '*', "%2A" }, { '\'', "%27" }, { '(', "%28" }, { ')', "%29" }
        };

        /// <summary>
        /// Returns the escaped string using the Valraria api's character encoding rules.
        /// </summary>
        /// <param name="stringToEscape">String to encode.</param>
        /// <returns>The encoded string.</returns>
        public static string EscapeUriString(string stringToEscape)
        {
            string result = "";

            stringToEscape = System.Uri.EscapeDataString(stringToEscape);

            foreach (char c in stringToEscape)
            {
                // Applied after EscapeDataString so the '%' in these replacements is not escaped
                // again. Example: "it's (new)!" becomes "it%27s%20%28new%29%21". Null input throws
                // from EscapeDataString.
                if (encodingDictionary.ContainsKey(c))
                {
                    result += encodingDictionary[c];
                }
                else
                {
                    result += c;
                }
            }

            return result;
        }
    }
}
