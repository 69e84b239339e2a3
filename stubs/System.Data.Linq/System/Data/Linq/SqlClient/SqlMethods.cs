// Replaces LINQ to SQL's System.Data.Linq.SqlClient.SqlMethods: SQL's LIKE for queries over stored rows.
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.Linq.SqlClient
{
    public static class SqlMethods
    {
        /// <summary>SQL LIKE: % is any run of characters, _ one character, [..] a set; case is ignored as the database does.</summary>
        public static bool Like(string matchExpression, string pattern)
        {
            if (matchExpression == null || pattern == null)
            {
                return false;
            }
            var regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                int close = c == '[' ? pattern.IndexOf(']', i + 1) : -1;
                if (c == '%')
                {
                    regex.Append(".*");
                }
                else if (c == '_')
                {
                    regex.Append('.');
                }
                else if (close > i + 1)
                {
                    string set = pattern.Substring(i + 1, close - i - 1);
                    regex.Append('[').Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
                    i = close;
                }
                else
                {
                    regex.Append(Regex.Escape(c.ToString()));
                }
            }
            regex.Append('$');
            return Regex.IsMatch(matchExpression, regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}
