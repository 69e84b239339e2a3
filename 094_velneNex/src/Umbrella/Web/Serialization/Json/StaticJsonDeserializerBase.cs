/*
 * Reads one JSON object into a new T. A null literal, or a first char that already closes the
 * enclosing container, gives default(T). After the opening brace it loops over properties. It
 * reads a name, skips to ':' and passes the upper-cased name to the subclass's ReadProperty, which
 * reads the value and reports the char it stopped on.
 */
using System;
using velneNex.Umbrella.Extensions;

namespace Umbrella.Web.Serialization.Json
{
	public abstract class StaticJsonDeserializerBase<T> where T : new()
	{
		protected T BaseDeserialize(JsonReader reader, out char? overChar)
		{
			return BaseDeserialize(reader, reader.ReadNonWhiteSpaceChar(), out overChar);
		}

		protected T BaseDeserialize(JsonReader reader, char firstChar, out char? overChar)
		{
			if (firstChar == 'n') // n for null
			{
				reader.ReadEndOfNull();
				overChar = null;
				return default(T);
			}
			if (firstChar.IsClosingChar())
			{
				overChar = null;
				return default(T);
			}

			if (firstChar != '{')
			{
				throw new FormatException("Cannot read an object which start by '{0}'".InvariantCultureFormat(firstChar));
			}

			var result = new T();
			char? readChar;
			do
			{
				var propertyName = reader.ReadPropertyName(out readChar);
				if (readChar == '}') // No more properties
				{
					break;
				}

				reader.SkipToChar(':');

				// Names are upper-cased invariantly, so "id" and "Id" both reach ReadProperty as
				// "ID".
				this.ReadProperty(result, propertyName.ToUpperInvariant(), reader, out readChar);
				if (readChar == '}') // No more properties
				{
					break;
				}
				// When ReadProperty stopped on neither ',' nor '}', skip ahead to the next
				// separator or closing char so the loop resumes at the next property name.
				if (readChar != ',')
				{
					reader.SkipToCharOrClosingChar(',', out readChar);
				}
			} while (readChar != '}');

			overChar = null;
			return result;
		}

		protected abstract void ReadProperty(T entity, string propertyName, JsonReader reader, out char? overChar);
	}
}
