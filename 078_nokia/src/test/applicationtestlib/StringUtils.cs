using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace nokia.test.applicationtestlib
{
    /// <summary>
    /// Text helpers of the test library: dictionaries as one line of text, and names made fit for a
    /// test method.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Writes "key=value" pairs separated by ';'. A backslash escapes '\', ';' and '=' in keys and
        /// values, and line breaks are written as \n and \r, so the text stays on one line. Null values
        /// are left out.
        /// </summary>
        public static string SerializeDictionary(Dictionary<string, string> dictionary)
        {
            return string.Join(";", dictionary.Where(pair => pair.Value != null).Select(pair => Escape(pair.Key) + "=" + Escape(pair.Value)));
        }

        public static Dictionary<string, string> DeserializeDictionary(string text)
        {
            var dictionary = new Dictionary<string, string>();
            var part = new StringBuilder();
            string key = null;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    c = text[++i];
                    part.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else if (c == '=' && key == null)
                {
                    key = part.ToString();
                    part.Clear();
                }
                else if (c == ';')
                {
                    dictionary[key] = part.ToString();
                    key = null;
                    part.Clear();
                }
                else
                {
                    part.Append(c);
                }
            }
            if (key != null)
            {
                dictionary[key] = part.ToString();
            }
            return dictionary;
        }

        /// <summary>
        /// Makes the text a method name: each character that is not a letter, digit or '_' becomes '_',
        /// a leading digit gets a '_' before it, and the name is cut at maxLength. A name that is one
        /// already comes back unchanged.
        /// </summary>
        public static string NormalizeToMethodName(string text, int maxLength)
        {
            string name = new string(text.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            if (name.Length > 0 && char.IsDigit(name[0]))
            {
                name = "_" + name;
            }
            return name.Length > maxLength ? name.Substring(0, maxLength) : name;
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace(";", "\\;").Replace("=", "\\=").Replace("\n", "\\n").Replace("\r", "\\r");
        }
    }
}
