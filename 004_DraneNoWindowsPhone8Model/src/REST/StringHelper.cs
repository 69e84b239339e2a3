using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class StringHelper
    {
		public static string Complete(this string s, params object[] p) {
			for (int i = 0; i < p.Length; i++) {
				try {
					var item = p[i];
					if (item is Exception) {
						p[i] = DebugHelper.GetDebugInfo((Exception)item);
					}
				}
				catch {
				}
			}
			
			return string.Format(s, p); 
		}

		public static bool IsNullOrEmpty (this string s) {
			return string.IsNullOrEmpty(s);
		}

		public static string Filter (this string s, Func<char,bool> predicate) {
			return new string(s.ToCharArray().Where(predicate).ToArray());
		}

		public static IEnumerable<string> EnumerateLines (this string s) {
			string line;
			using (var reader = new StringReader(s)) {
				while ((line = reader.ReadLine()) != null) {
					yield return line;
				}
			}
		}

		public static string RegexReplace (this string input, string pattern, string replacement) {
			return Regex.Replace(input,pattern,replacement);
		}

		public static bool IsMatch (this string input, string pattern) {
			return Regex.IsMatch(input,pattern);
		}

		public static Match Match(this string input, string pattern) {
			return Regex.Match(input, pattern);
		}

		/// <summary>
		/// Append a line with formatting + windows style new line
		/// </summary>
		static public StringBuilder AppendLine (this StringBuilder builder, string format, params object[] args) {
			builder.AppendFormat(format,args);
			builder.AppendLine();
			return builder;
		}

		public static Guid ToGuid (this string str) {
#if WINDOWS_PHONE || NETFX_CORE
			return Guid.Parse(str);
#else
			return new Guid(str);
#endif
		}

		public static bool NotEmpty (this string s) {
			return !string.IsNullOrEmpty(s);
		}

		public static string Pluralize (int i , string singularForm, string format = "{0} {1}") {
			string form = singularForm;
			if (i > 1) {
				form = string.Format("{0}s",form);
			}
			return string.Format(format,i,form);
		}

		public static string ToBase64 (this byte[] bytes) {
			return Convert.ToBase64String(bytes);
		}

		public static int ToInt (this string s) {
			return int.Parse(s);
		}

		public static double ToDouble (this string s) {
			return double.Parse(s);
		}
    }
}
