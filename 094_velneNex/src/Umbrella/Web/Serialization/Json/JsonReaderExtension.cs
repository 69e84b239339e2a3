using System;
using System.Globalization;
using System.Text;
using velneNex.Umbrella.Extensions;

namespace Umbrella.Web.Serialization.Json
{
	/// <summary>
	/// The reading steps the static deserializers are built from. A step that stops on a
	/// character it cannot give back reports it as the over char.
	/// </summary>
	public static class JsonReaderExtension
	{
		public enum CollectionType
		{
			Null,
			SingleValue,
			Collection
		}

		public static char ReadNonWhiteSpaceChar(this JsonReader reader)
		{
			char c;
			do
			{
				c = reader.ReadChar();
			}
			while (char.IsWhiteSpace(c));
			return c;
		}

		public static bool IsClosingChar(this char c)
		{
			return c == '}' || c == ']';
		}

		/// <summary>
		/// Reads the "ull" that follows the 'n' of a null.
		/// </summary>
		public static void ReadEndOfNull(this JsonReader reader)
		{
			if (reader.ReadChar() != 'u' || reader.ReadChar() != 'l' || reader.ReadChar() != 'l')
			{
				throw new FormatException("Expected null.");
			}
		}

		/// <summary>
		/// Null, an array (its '[' read) or a single value, whose first char is handed back.
		/// </summary>
		public static CollectionType OpenObjectCollection(this JsonReader reader, out char? newFirstChar)
		{
			var c = reader.ReadNonWhiteSpaceChar();
			newFirstChar = null;
			if (c == 'n')
			{
				reader.ReadEndOfNull();
				return CollectionType.Null;
			}
			if (c == '[')
			{
				return CollectionType.Collection;
			}
			newFirstChar = c;
			return CollectionType.SingleValue;
		}

		/// <summary>
		/// The next property's name, or null with '}' when the object ends.
		/// </summary>
		public static string ReadPropertyName(this JsonReader reader, out char? readChar)
		{
			var c = reader.ReadNonWhiteSpaceChar();
			readChar = null;
			if (c == '}')
			{
				readChar = c;
				return null;
			}
			if (c != '"')
			{
				throw new FormatException("Expected a property name, found '{0}'.".InvariantCultureFormat(c));
			}
			return reader.ReadStringContent();
		}

		/// <summary>
		/// Reads up to and including the char, passing over strings and nested values.
		/// </summary>
		public static void SkipToChar(this JsonReader reader, char c)
		{
			char? readChar;
			while (!reader.SkipToCharOrClosingChar(c, out readChar))
			{
			}
		}

		/// <summary>
		/// Reads up to the char (true) or to the '}' or ']' that closes the current level (false).
		/// </summary>
		public static bool SkipToCharOrClosingChar(this JsonReader reader, char c, out char? readChar)
		{
			var depth = 0;
			while (true)
			{
				var current = reader.ReadChar();
				if (current == '"')
				{
					reader.ReadStringContent();
				}
				else if (depth == 0 && current == c)
				{
					readChar = current;
					return true;
				}
				else if (current == '{' || current == '[')
				{
					depth++;
				}
				else if (current.IsClosingChar())
				{
					if (depth == 0)
					{
						readChar = current;
						return false;
					}
					depth--;
				}
			}
		}

		/// <summary>
		/// A value as text: a string's content, a literal's text, null for null, or the raw text of
		/// an object or array. A literal ends on the char handed back as the over char.
		/// </summary>
		public static string ReadValue(this JsonReader reader, char firstChar, out char? overChar)
		{
			overChar = null;
			if (firstChar == '"')
			{
				return reader.ReadStringContent();
			}
			if (firstChar == 'n')
			{
				reader.ReadEndOfNull();
				return null;
			}

			var text = new StringBuilder().Append(firstChar);
			if (firstChar == '{' || firstChar == '[')
			{
				var depth = 1;
				while (depth > 0)
				{
					var c = reader.ReadChar();
					text.Append(c);
					if (c == '"')
					{
						text.Append(reader.ReadStringContent().Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"');
					}
					else if (c == '{' || c == '[')
					{
						depth++;
					}
					else if (c.IsClosingChar())
					{
						depth--;
					}
				}
				return text.ToString();
			}

			while (true)
			{
				var c = reader.ReadChar();
				if (c == ',' || c.IsClosingChar())
				{
					overChar = c;
					break;
				}
				if (char.IsWhiteSpace(c))
				{
					break;
				}
				text.Append(c);
			}
			return text.ToString();
		}

		/// <summary>
		/// Reads a string's content after its opening quote, up to and including the closing one.
		/// </summary>
		private static string ReadStringContent(this JsonReader reader)
		{
			var text = new StringBuilder();
			while (true)
			{
				var c = reader.ReadChar();
				if (c == '"')
				{
					return text.ToString();
				}
				if (c != '\\')
				{
					text.Append(c);
					continue;
				}

				c = reader.ReadChar();
				switch (c)
				{
					case 'b': text.Append('\b'); break;
					case 'f': text.Append('\f'); break;
					case 'n': text.Append('\n'); break;
					case 'r': text.Append('\r'); break;
					case 't': text.Append('\t'); break;
					case 'u':
						var hex = new string(new[] { reader.ReadChar(), reader.ReadChar(), reader.ReadChar(), reader.ReadChar() });
						text.Append((char)int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						break;
					default: text.Append(c); break;
				}
			}
		}
	}
}
